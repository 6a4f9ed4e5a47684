/*
 * Fills a minigame tutorial panel. On devices without touch, tutorials that use mouse and finger
 * controls read a text key with a "_PC" suffix. Extra tutorial objects are spawned under the
 * panel. When a character is given, it is spawned with its pose, expression and mouth movement,
 * and its animations play one after another.
 */
using TMPro;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ELRENOR;
using DG.Tweening;

namespace ALSATO
{
	public class MinigameTutorial : ELRENORMono
	{
		[System.Serializable]
		public struct MinigameTutorialInfo
		{
			[Space]
			[LocalizedText]
			public string text;
			public Character character;
			public TimedAnimation[] animations;
			public FacialExpression facialExpression;
			public int moveMouthDuration;
			public Vector3 characterPosition;
			public Vector3 characterRotation;
			public GameObject[] additionalTutorials;
		}

		[SerializeField]
		TextMeshProUGUI message;
        [SerializeField]
		Transform characterParent;

        public void Init(MinigameTutorialInfo info, bool mouseAndFingersControls, MiniGames.MiniGameWindow context)
		{
			string textKey = !Input.touchSupported && mouseAndFingersControls ? info.text + "_PC" : info.text;
			this.message.text = Localization.Localize( textKey );
			var additionalTutorials = info.additionalTutorials;
			int count = additionalTutorials.Length;
			if( count > 0 )
			{
				for (int i = 0; i < count; i++)
				{
					Instantiate( additionalTutorials[i], transformCached );
				}
			}
			if (info.character) {
				SpawnCharacter(info);
			}
        }

		IEnumerator PlayAnimations(Character character, TimedAnimation[] animations)
		{
			foreach (var anim in animations) {
				anim.StartPlayOn(character);
				// Durations are in milliseconds; 1500 waits 1.5 seconds before the next animation
				// starts.
				yield return new WaitForSeconds(anim.duration/1000f);
			}
		}

		void SpawnCharacter(MinigameTutorialInfo info) {
			Character charac = Instantiate(info.character,characterParent).GetComponent<Character>();
			Transform characTransform = charac.transform;
			characTransform.localEulerAngles = info.characterRotation;
			characTransform.localPosition = info.characterPosition;
			// The scale is reset to one whatever the prefab's scale is.
			characTransform.localScale = Vector3.one;
			if (info.facialExpression) {
				charac.BlendInFacialExpression(info.facialExpression);
			}
			charac.EnableMouthMovement(info.moveMouthDuration);
			charac.ShowOutline(false);

			//check if we have at least one animation
			if (info.animations.Any()) {
				StartCoroutine(PlayAnimations(charac,info.animations));
			}
			charac.AnimateInMinigames = true;
		}

	}
}
