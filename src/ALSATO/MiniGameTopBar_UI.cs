/*
 * Top bar of a minigame window. It forwards time updates to the timer unless the window disables
 * the timer, and it shows the close button only for windows that allow a manual quit. When shown,
 * the button is moved to the end of the gameplay animator's children.
 */
using UnityEngine;
using UnityEngine.UI;
using ELRENOR;
using ALSATO.MiniGames;

namespace ALSATO {
	public class MiniGameTopBar_UI : ELRENORMono {

		[SerializeField]
		MiniGameTimer_UI timer_UI;
		[SerializeField]
		Button closeButton;
		[SerializeField]
		Animator closeButtonAnimator;

		[HideInInspector]
		public MiniGameWindow minigameWindow;
		[HideInInspector]
		public bool hasInit;
		[HideInInspector]
		public bool beginTuto;

		[Tooltip("Leave null if not RJ")]
		public Image nodeImage = null;

		public bool beginMinigame;

		protected virtual void OnEnable() {
			// Set on enable; the timer's fill coroutine waits for this flag, and
			// UpdateWithTimeLeft checks it.
			hasInit = true;
		}

        /// <summary>
        /// Must run before UpdateWithTimeLeft, which reads minigameWindow.
        /// </summary>
        public void InitWithTimes(int[] heartTimes, int totalTime, MiniGameWindow context) {
            if (!context.disableTimer)
            {
                timer_UI.InitWithHeartTimes(heartTimes, totalTime, this);
            }
            minigameWindow = context;
			if (closeButton) {
				closeButton.gameObject.SetActive (minigameWindow.manualQuit);
			}
			if (minigameWindow.manualQuit && closeButton) {
                //On passe au dessus des autres, contrairement au jeu en lui meme
                closeButton.transform.SetParent(minigameWindow.GameplayAnimator.transform);
				closeButton.transform.SetAsLastSibling ();
            }
        }



		public void UpdateWithTimeLeft(int timeLeft) {
			if (hasInit) {
                if (!minigameWindow.disableTimer)
                {
                    timer_UI.UpdateWithTimeLeft(timeLeft);
                }
			}
		}

		public void CloseMinigame() {
			// Ends the window through OnGameFinished with false.
			minigameWindow.OnGameFinished(false);
		}

		public void ActivateCloseButton() {
			closeButton.interactable = true;
			closeButtonAnimator.enabled = true;
		}

		public Vector2 CursorPosition => timer_UI.CursorPosition;

	}
}
