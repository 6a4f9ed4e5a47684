/*
 * Intercepts the world-map day button's play request so a rating prompt can appear before the
 * listed levels. If the player has already rated, or the chosen level is not listed, the button's
 * click goes through at once. Otherwise a dialog opens after a short wait, and a reply of 1 stores
 * the rated flag in PlayerPrefs.
 */
using System.Collections;
using UnityEngine;

namespace ALSATO
{
	public class RatingEvent : ELRENOR.ELRENORMono
	{
		[SerializeField] private Level[] level;
		[SerializeField] private bool autoOpenPlay;
		[SerializeField] private string applicationIdentifier;
		
		void Start() { ELRENOR.GameEventSystem.Events.unlockedPlayed.AddListener(OnUnlockPlayed, this); }

		private void OnDisable()
		{
			ELRENOR.GameEventSystem.UnregisterFromAllEvents(this);
		}

		private void OnUnlockPlayed(WorldMapDayButton_UI worldMapDayButton)
		{
			// PlayerPrefs.GetInt returns 0 for a missing key, so the prompt stays possible until a
			// reply of 1 is stored.
			if (PlayerPrefs.GetInt("Rated") == 1)
			{
				worldMapDayButton.OnButtonClicked();
				return;
			}

			for (int i = 0; i < level.Length; i++)
			{
				if (level[i] == worldMapDayButton.level)
				{
					StartCoroutine(LaunchRatingPrompt(worldMapDayButton));
					return;
				}
			}
			worldMapDayButton.OnButtonClicked();
		}

		private IEnumerator LaunchRatingPrompt(WorldMapDayButton_UI worldMapDayButtonUi)
		{
			yield return new WorldMapDayButton_UI.CustomYield(1f);

			bool waiting = true;
			var popup = ELRENOR.PopupManager.PopWindow<ELRENOR.TMPPopupDialog>(ELRENOR.PopupManager.popupList.dialogPopup);
			popup.Init(clicked =>
			{
				popup.Close(() =>
				{
					waiting = false;
					if (clicked == 1)
						PlayerPrefs.SetInt("Rated", 1);
				});
			}, "GUI_RatingPrompt_Title", "GUI_RatingPrompt_Content", "GUI_RatingPrompt_Later",
				"GUI_RatingPrompt_Rate");
			// Polls each frame until the popup's close callback clears waiting. After one more
			// second the level launches only if autoOpenPlay is set; otherwise the player must
			// press the button again.
			while (waiting)
				yield return null;
			yield return new WaitForSeconds(1f);
			if (autoOpenPlay)
				worldMapDayButtonUi.OnButtonClicked();
		}

		[ELRENOR.CheatFunction(ELRENOR.CheatCategory.Global, true)]

		public static void LoadPrompt()
		{
			var popup = ELRENOR.PopupManager.PopWindow<ELRENOR.TMPPopupDialog>(ELRENOR.PopupManager.popupList.dialogPopup);
			popup.Init(clicked =>
			{
				popup.Close(() =>
				{
					if (clicked == 1)
						PlayerPrefs.SetInt("Rated", 1);
				});
			}, "Rating prompt", "Want to rate this game ?", "Later", "Rate");
		}
	}
}
