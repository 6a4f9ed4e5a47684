/*
 * Runs a cold-reading round in which a character's elements are revealed one at a time and written
 * into a column of slots. Initialization creates one slot per element, splits the elements into
 * top and bottom queues, spawns and poses the character, and shows the first element after half a
 * second. ValidateElement writes the current element into the next slot and advances progress.
 * CheckIfCompleted then either finishes the game or shows the next element. progress is the shared
 * index into slots, and GameComplete compares it to the element count.
 */
using DG.Tweening;
using ALSATO.Animations;
using ELRENOR;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace ALSATO.MiniGames.ColdReading
{
    public class ColdReadingMinigameWindow : Minigame_CloneCharacter
    {
        [HideInInspector]
        public ColdReadingMinigamePreset currentPreset;

        [SerializeField]
        private GameObject whiteSign;

        /// <summary>
        /// Queues consumed from the front; every top element is shown before any bottom one.
        /// </summary>
        private List<ColdReadingElement> topElements = new List<ColdReadingElement>();
        private List<ColdReadingElement> bottomElements = new List<ColdReadingElement>();

        List<List<ColdReadingElement>> listOfLists = new List<List<ColdReadingElement>>();

        private ColdReadingElement elementToDisplay;

        private bool top, bottom, nextElementMustBeBottom;

        private List<Minigame_Slot> slots = new List<Minigame_Slot>();

        private int progress;

        private Character _character;

        [SerializeField]
        private Transform characterPlace;

        [SerializeField]
        private RectTransform characterPosition;

        private CharacterBodyType bodyType;

        [SerializeField]
        private Minigame_Slot slotPrefab;

        [SerializeField]
        private RectTransform slotsPlace;

        [SerializeField]
        private ColdReading_ElementPosition elementPositionPrefab;

        [SerializeField]
        private Transform elementPlace;

        private SimpleAnimation characterAnimation;

        private ColdReading_Character characterData;

        private ColdReading_ElementPosition currentElementPos;

        public override Type PresetType => typeof(ColdReadingMinigamePreset);

        public override void InitMiniGameWindow(MiniGame owner, Customer customer, MiniGamePreset preset)
        {
            currentPreset = this.BaseInit<ColdReadingMinigamePreset, ColdReadingMinigameState, ColdReadingMinigameWindow>(owner, customer, preset);

            characterData = currentPreset.characterData;

            SetSlots();
            SetLists();

            // Without a character prefab, the posing and animation setup is skipped and an error
            // is logged.
            _character = characterData.character ? Instantiate(characterData.character, characterPlace) : null;

            if (_character)
            {
                _character.transform.localPosition = new Vector3(0, currentPreset.yOffset, 0);
                _character.transform.localScale = Vector3.one;
                // Sets the world rotation, so characterPlace's own rotation does not add to
                // yRotation.
                _character.transform.rotation = Quaternion.Euler(0, currentPreset.yRotation, 0);
                _character.AnimateInMinigames = true;
                characterAnimation = _character.GetComponentInChildren<SimpleAnimation>();
                characterAnimation.AddState(characterData.characterAnimation, "Idle");
                characterAnimation.Play("Idle");
                _character.ShowOutline(false);
                bodyType = _character.BodyType;
                // The states are copied with ToArray before their speed changes; every state, Idle
                // included, plays at half speed.
                foreach (var state in characterAnimation.GetStates().ToArray())
                {
                    state.speed = 0.5f;
                }
            }
            else
            {
                Debug.LogError("No character in preset!");
            }

            listOfLists.Add(topElements);
            listOfLists.Add(bottomElements);

            top = true;

            // Called by name after 0.5 s, so renaming SetRandomElement would stop the first
            // element from appearing.
            Invoke("SetRandomElement", 0.5f);

            CloneCharacter();
        }

        /// <summary>
        /// Shows the next element until every element has been validated, then finishes the game.
        /// </summary>
        public override void CheckIfCompleted()
        {
            if (GameComplete())
            {
                OnGameFinished(false);
            }
            else
            {
                SetRandomElement();
            }
        }

        /// <summary>
        /// Any position other than Top goes to bottomElements.
        /// </summary>
        private void SetLists()
        {
            foreach (var element in characterData.elements)
            {
                if (element.position == ColdReadingElement.Position.Top)
                {
                    topElements.Add(element);
                }
                else
                {
                    bottomElements.Add(element);
                }
            }
        }

        /// <summary>
        /// Creates one slot per element, stacked downward 230 units apart; three elements put the
        /// slots at y 0, -230 and -460.
        /// </summary>
        private void SetSlots()
        {
            float yMod = 0;

            for (int i = 0; i < currentPreset.characterData.elements.Length; i++)
            {
                slots.Add(Instantiate(slotPrefab, slotsPlace));
                slots[i].rect.anchoredPosition = new Vector2(0, yMod);
                slots[i].context = this;

                yMod -= 230;
            }
        }

        /// <summary>
        /// Despite the name, the order is fixed: the first remaining top element, then bottom ones
        /// once the top queue is empty. An error is logged when both queues are empty.
        /// </summary>
        public void SetRandomElement()
        {
            bool setWhiteSign = false;

            if(topElements.Count > 0)
            {
                elementToDisplay = topElements[0];
                topElements.Remove(elementToDisplay);
            }
            else if(bottomElements.Count > 0)
            {
                elementToDisplay = bottomElements[0];
                bottomElements.Remove(elementToDisplay);
                setWhiteSign = true;
            }
            else
            {
                Debug.LogError("The number of elements to display is higher than the elements themselves!");
            }

            // For each bottom element shown while the character's y is negative, it tweens the
            // character down by yTranslation over 0.5 s from where it currently is. Example: y
            // -100 with translation 50 goes to -150, then -200 on the next bottom element.
            if (setWhiteSign && characterPosition.anchoredPosition.y < 0)
            {
                characterPosition.DOAnchorPosY(characterPosition.anchoredPosition.y - currentPreset.yTranslation, 0.5f, false);
            }

            // A new marker is created for each element, placed at that element's transformForPos
            // anchor and linked back to this window.
            currentElementPos = Instantiate(elementPositionPrefab, elementPlace);
            currentElementPos.GetComponent<RectTransform>().anchoredPosition = elementToDisplay.transformForPos.anchoredPosition;
            currentElementPos.context = this;
        }

        /// <summary>
        /// Expects one call per element, because progress indexes slots and slots has exactly one
        /// entry per element. The last call plays the animated effect and completes the game;
        /// earlier calls play the unanimated effect.
        /// </summary>
        public void ValidateElement()
        {
            slots[progress].DisplayElement(elementToDisplay.sprite, elementToDisplay.description);
            progress++;
            if (GameComplete())
            {
                OnGameCorrect(currentElementPos.transform, "minigameClickParticlesPool", dontAnimate: false);
                OnGameCompleted();
            }
            else
            {
                OnGameCorrect(currentElementPos.transform, "minigameClickParticlesPool", dontAnimate: true);
            }
        }

        /// <summary>
        /// With three elements, this becomes true after the third ValidateElement.
        /// </summary>
        public bool GameComplete()
        {
            return progress == currentPreset.characterData.elements.Length;
        }

        public override void OnGameCompleted()
        {
            base.OnGameCompleted();
        }
    }

}
