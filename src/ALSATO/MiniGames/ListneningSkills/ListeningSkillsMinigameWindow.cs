/*
 * Sets up the listening-skills minigame. After BaseInit it spawns the preset's character under
 * characterPlace, plays the preset clip as its Idle state and applies the facial expression. It
 * then randomises the main wave and its mask before it initialises the draggable wave and the
 * balloon text. CloneCharacter runs last, once the character exists.
 */
using System;
using System.Linq;
using ELRENOR;
using TMPro;
using UnityEngine;

namespace ALSATO.MiniGames.ListneningSkills
{
    public class ListeningSkillsMinigameWindow : Minigame_CloneCharacter
    {
        [HideInInspector] public ListeningSkillsMinigamePreset currentPreset;
        
        private Character _character;

		public ListeningSkills_Draggable draggable;
		public ListeningSkills_MainWave mainWave;
		[SerializeField] private ListeningSkills_Wave wave;
		[SerializeField] private Transform characterPlace;
		private SimpleAnimation characterAnimation;
		[SerializeField] private TextMeshProUGUI balloonText;
        
        public override Type PresetType => typeof(ListeningSkillsMinigamePreset);

        public override void InitMiniGameWindow(MiniGame owner, Customer customer, MiniGamePreset preset)
        {
            currentPreset = BaseInit<ListeningSkillsMinigamePreset, ListeningSkillsMinigameState, ListeningSkillsMinigameWindow>(owner, customer, preset);

			// A preset without a character only logs an error; the waves and the text are still
			// set up.
			_character = currentPreset.character ? Instantiate(currentPreset.character, characterPlace) : null;
			if (_character)
			{
				_character.transform.localPosition = new Vector3(currentPreset.characterXOffset, 0, 0);
				_character.transform.localScale = Vector3.one;
				_character.AnimateInMinigames = true;
				if(currentPreset.facialExpression != null)
					_character.SetCurrentFacialExpressionSettings(currentPreset.facialExpression.settings);
				characterAnimation = _character.GetComponentInChildren<SimpleAnimation>();
				// The preset clip is registered under the name Idle and then played by that name.
				characterAnimation.AddState(currentPreset.characterAnimation, "Idle");
				characterAnimation.Play("Idle");
				_character.ShowOutline(false);
				var s = characterAnimation.GetStates().ToArray();
			}
			else
			{
				Debug.LogError("No character in preset!");
			}
			// The integer overload of Random.Range excludes its maximum, so the x offset falls
			// between -100 and 99.
			mainWave.rect.anchoredPosition = new Vector2(UnityEngine.Random.Range(-100, 100), mainWave.rect.anchoredPosition.y);
			// The mask's world x is picked between the draggable's minimum and maximum limits.
			mainWave.mask.transform.position = new Vector2(UnityEngine.Random.Range(draggable.minPosition.position.x, draggable.maxPosition.position.x), mainWave.mask.transform.position.y);
			// The additive wave takes the opposite of the mask's anchored x, so a mask at 40 gives
			// -40.
			mainWave.additiveWave.anchoredPosition = new Vector2(-mainWave.mask.anchoredPosition.x,0);
            wave.Init(this);
            balloonText.text = currentPreset.balloonSentence.Localize();
            
            CloneCharacter();
        }
    }
}
