/*
 * Fades a CanvasGroup out when a story starts and back in when it ends, as fractions of its alpha
 * at Awake. Timing uses real time since startup, so it runs regardless of time scale, and clearing
 * a level snaps the group fully visible.
 */
using ELRENOR;
using ELRENOR.Core;
using ELRENOR.Core.Extension;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace ALSATO
{
	[RequireComponent(typeof(CanvasGroup))]
	public class TellStoryUIFader : ELRENOR.ELRENORMono
	{
		[SerializeField]bool debug = false;
		[SerializeField]int fadeDuration = 500;
		CanvasGroup canvasGroup;
		float originalAlpha;

		protected void Awake()
		{
			canvasGroup = gameObject.GetComponent<CanvasGroup>();
			originalAlpha = canvasGroup.alpha;
		}

		private void OnEnable()
		{
			using (GameEventSystem.Context(this))
			{
				var events = GameEventSystem.Events;

				events.tellStoryStarted.AddListener(OnTellStoryStarted);
				events.tellStoryFinished.AddListener(OnTellStoryFinished);
				events.onClearLevel.AddListener(OnClearLevel);
			}
		}

		void OnClearLevel()
		{
			canvasGroup.interactable = canvasGroup.blocksRaycasts = true;
			canvasGroup.alpha = 1;
		}

		private void OnDisable()
		{
			GameEventSystem.UnregisterFromAllEvents(this);
		}

		private void OnTellStoryFinished()
		{
			// Stopping first keeps only one fade running when events arrive close together.
			StopAllCoroutines();
			StartCoroutine(Fade(0, 1));
		}

		private void OnTellStoryStarted()
		{
			StopAllCoroutines();
			StartCoroutine(Fade(1, 0));
		}

		IEnumerator Fade(float startAlpha, float endAlpha)
		{
			var timeStart = Time.realtimeSinceStartup;
			// fadeDuration is in milliseconds, so 500 gives 0.5 seconds.
			var endTime = timeStart + fadeDuration / 1000.0f;

			startAlpha *= originalAlpha;
			endAlpha *= originalAlpha;

			// Input is switched from the target alpha before the fade, so the UI stops blocking
			// raycasts as soon as a fade-out starts.
			canvasGroup.interactable = canvasGroup.blocksRaycasts = endAlpha == 1;
			GameEventSystem.Events.onUiFade.Invoke(endAlpha == 1);
			while (Time.realtimeSinceStartup < endTime)
			{
				float t = Mathf.InverseLerp(timeStart, endTime, Time.realtimeSinceStartup);
				canvasGroup.alpha = Mathf.Lerp(startAlpha, endAlpha, t);
				if (debug)
					Debug.Log($"{"Fade ".InColor(Color.magenta)}{name} {canvasGroup.alpha}");
				yield return null;
			}
			canvasGroup.alpha = endAlpha;
		}
	}
}
