/*
 * The pause menu (PopupList.pauseMenu). The pause button opens it, or closes it when it is open; while it is open the
 * game is paused and the pointer blocked; leaving the level closes it. pauseMenuAlpha sets its opacity (0 hides it
 * before a restart).
 */
using ELRENOR;
using UnityEngine;

namespace ALSATO
{
    public class PauseMenu : PopupBaseWindow
    {
        [SerializeField]
        CanvasGroup canvasGroup;

        public static void OnPauseClicked()
        {
            PauseMenu opened = PopupManager.GetFromStack<PauseMenu>();
            if (opened)
            {
                opened.Close();
            }
            else
            {
                PopupManager.PopWindow(PopupManager.popupList.pauseMenu);
            }
        }

        public override void OnOpening()
        {
            base.OnOpening();
            SetAlpha(1);
            GameEventSystem.Events.pauseMenuAlpha.AddListener(SetAlpha, this);
            // Leaving the level (a restart, the world map) closes the menu: it stays beside the locations.
            GameEventSystem.Events.onClearLevel.AddListener(Close, this);
            PauseManager.IsPaused = true;
            PointerManager.Block((int)PointerManager.eBlockedBy.Pause_Menu, true);
        }

        public override void OnClosing()
        {
            Resume();
            base.OnClosing();
        }

        protected override void OnDestroy()
        {
            Resume();
            base.OnDestroy();
        }

        void Resume()
        {
            GameEventSystem.UnregisterFromAllEvents(this);
            PauseManager.IsPaused = false;
            PointerManager.Block((int)PointerManager.eBlockedBy.Pause_Menu, false);
        }

        void SetAlpha(int alpha)
        {
            if (canvasGroup)
            {
                canvasGroup.alpha = alpha;
            }
        }
    }
}
