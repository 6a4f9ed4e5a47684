/*
 * Drives one difficulty option. Init stores the option and its dialog text keys, hooks the click,
 * and shows the check mark when this option is the current difficulty. The mark is refreshed
 * through onDifficultySet while the button is enabled. In the main menu a click applies the
 * difficulty at once. During a level, a confirmation popup must be answered Yes before the
 * difficulty changes and the level restarts.
 */
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;
using UnityEngine.UI;

namespace ALSATO
{
    [RequireComponent(typeof(Button))] 
    public class DifficultyButton : ELRENORMono
    {
        GameDifficulty difficulty;
        [SerializeField] Image checkImage;
        string titleKey, contentKey;

        BasePopupDialog popupDialog;

        /// <summary>
        /// Must run before the button is clicked or enabled state is shown, since difficulty and
        /// the keys come only from here.
        /// </summary>
        public void Init(GameDifficulty diff, string titleKey, string contentKey)
        {
            this.titleKey = titleKey;
            this.contentKey = contentKey;

            this.difficulty = diff;
            GetComponent<Button>()
                .onClick.AddListener( OnClick );
            
            SetState();
        }

        private void OnEnable()
        {
            using (GameEventSystem.Context(this))
            {
                // Subscribes on each enable; OnDisable unregisters, so hidden buttons ignore
                // changes.
                GameEventSystem.Events.onDifficultySet.AddListener(OnDifficultySet);
            }
        }

        private void OnDisable()
        {
            GameEventSystem.UnregisterFromAllEvents(this);
        }

        private void OnDifficultySet(GameDifficulty diff)
        {
            SetState();
        }

        void SetState()
        {
            checkImage.enabled = difficulty == GameDifficulty.Current;
        }

        private void OnClick()
        {
            if (LevelScheduling.LevelScheduler.Instance)
            {
                // With a level running, changing difficulty needs confirmation because accepting
                // restarts the level.
                popupDialog = PopupManager.PopWindow<TMPPopupDialog>( PopupManager.popupList.dialogPopup, false );
                // The labels are ordered No, Yes, so answer index 1 means Yes.
                popupDialog.Init(OnDialogAnswer, titleKey, contentKey, new[] { "GUI_Global_No", "GUI_Global_Yes" }); 
            }
            else
            {
                GameDifficulty.Current = difficulty;
            }
        }

        private void OnDialogAnswer(int answerIndex)
        {
            // The answer is acted on only after the popup has finished closing. The stored dialog
            // is then cleared whatever the answer.
            popupDialog.Close(() => {
                if (answerIndex == 1)
                {
                    GameDifficulty.Current = difficulty;
                    // Sets the pause menu alpha to 0 before the restart.
                    GameEventSystem.Events.pauseMenuAlpha.Invoke(0);
                    LevelScheduling.LevelScheduler.RestartLevel();
                }
                popupDialog = null;
            });
        }
    }
}
