/*
 * Runs the object analysis minigame, in which the player finds the details hidden in one setup.
 * Initialization takes a setup name from the preset and activates the matching child. It moves the
 * object to analyze, and the character if the setup has one, into objectFolder. It then creates
 * one result slot for each ObjectAnalyze_Detail under the setup. Each IncreaseProgress call fills
 * the next slot. When progress reaches details, the magnifying glass is shut off and
 * OnGameCompleted runs. CheckIfCompleted then reports success and finishes the game.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace ALSATO.MiniGames.Fingerprint
{
    public class ObjectAnalyzeMinigameWindow : Minigame_CloneCharacter
    {
        [HideInInspector] public ObjectAnalyzeMinigamePreset currentPreset;

        [SerializeField] public ObjectAnalyze_MagnifyingGlass magnifyingGlass;
        /// <summary>
        /// Count of ObjectAnalyze_Detail components found during initialization; completion is
        /// reached when progress equals it.
        /// </summary>
        [HideInInspector] public int details;
        /// <summary>
        /// Number of details found so far, which is also the index of the next slot to fill.
        /// </summary>
        private int progress;
        [SerializeField] public float completionTime;
        [HideInInspector] public bool success;
        [HideInInspector] public ObjectAnalyze_Zoom objectToAnalyzeZoom;

        [SerializeField] private RectTransform objectsContainer;
        [SerializeField] private RectTransform lens;
        [SerializeField] private Minigame_Slot slotPrefab;
        [SerializeField] private Transform slotsPlace;
        [SerializeField] private Transform objectFolder;
        [SerializeField] private Sprite alternativeNodeSprite;
        [SerializeField, LocalizedText] private string coldReadingTutoDescription;

        private List<Minigame_Slot> slots = new List<Minigame_Slot>();

        public override Type PresetType => typeof(ObjectAnalyzeMinigamePreset);

        public override void InitMiniGameWindow(MiniGame owner, Customer customer, MiniGamePreset preset)
        {
            objectsContainer.SetParent(lens);

            // Get the preset
            currentPreset = this.BaseInit<ObjectAnalyzeMinigamePreset, ObjectAnalyzeMinigameState, ObjectAnalyzeMinigameWindow>(owner, customer, preset);

            var setupName = currentPreset.GetASetup();
            Transform setup = transform.FindRecursive(setupName);

            // If no child matches the setup name, initialization stops here, so no slots are
            // created and CloneCharacter is not called.
            if (!setup)
            {
                Debug.LogError("No setup has the name <" + setupName + ">");
                return;
            }
            else
            {
                setup.gameObject.SetActive(true);
            }

            objectToAnalyzeZoom = setup.GetComponent<ObjectAnalyze_Zoom>();
            objectToAnalyzeZoom.objectToAnalyze.SetParent(objectFolder);
            objectToAnalyzeZoom.objectToAnalyze.SetAsFirstSibling();

            // A setup with a character swaps in the cold reading tutorial text and the alternative
            // node sprite. The character is made first sibling after the object, so it ends up
            // ahead of the object in objectFolder's child order.
            if (objectToAnalyzeZoom.character)
            {
                tutorialInfo.text = coldReadingTutoDescription;
                topBar.nodeImage.overrideSprite = alternativeNodeSprite;

                objectToAnalyzeZoom.character.SetParent(objectFolder);
                objectToAnalyzeZoom.character.SetAsFirstSibling();
            }

            objectToAnalyzeZoom.objectToAnalyze.gameObject.SetActive(true);

            magnifyingGlass.context = this;

            float y = 0;
            ObjectAnalyze_Detail[] evidences = setup.GetComponentsInChildren<ObjectAnalyze_Detail>();

            // Each detail gets its own slot, and the slots are stacked downward 230 units apart.
            // For example, three details put slots at y = 0, -230 and -460. slots[i] only lines up
            // with the new slot while the list starts empty.
            for (int i = 0; i < evidences.Length; i++)
            {
                evidences[i].Init(this);
                details++;

                slots.Add(Instantiate(slotPrefab, slotsPlace));
                slots[i].rect.anchoredPosition = new Vector2(0, y);
                slots[i].context = this;
                y -= 230f;
            }

            CloneCharacter();
        }

        public override void CheckIfCompleted()
        {
            if (details == progress)
            {
                success = true;
                OnGameFinished();
            }
        }

        /// <summary>
        /// Fills the slot at index progress with the found detail's sprite and text. A call made
        /// after every slot is filled would index past the list.
        /// </summary>
        public void IncreaseProgress(Sprite sprite, string description)
        {
            slots[progress].DisplayElement(sprite, description);

            progress++;

            // Once the last detail is found, the glass's button and animator are disabled before
            // it disappears, so it can no longer be used.
            if (details == progress)
            {
                magnifyingGlass.GetComponent<ALSATOGenericButton>().enabled = false;
                magnifyingGlass.GetComponent<Animator>().enabled = false;
                magnifyingGlass.Disappear();
                OnGameCompleted();
            }
        }

        public void ValidateEvidence(Transform detail)
        {
            OnGameCorrect(detail, "minigameClickParticlesPool", true);
        }
        public override void OnGameCompleted()
        {
            base.OnGameCompleted();
        }
    }
}
