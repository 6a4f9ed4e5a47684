/*
 * Asset that groups references to the game's popup and window prefabs, a UI blocker and a list of
 * scene paths, so other code can reach them from one place. The class holds data only and has no
 * logic of its own.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using ALSATO.Popups;

namespace ELRENOR
{
    public class PopupList : ScriptableObject
    {
        [BaseWindow]
        public ALSATO.PauseMenu pauseMenu;
        [BaseWindow]
        public ALSATO.EndOfCustomerLevelPopup endOfCustomerLevelPopup;
        [BaseWindow]
        public ALSATO.EndOfShiftPopup endOfShiftPopup;
        [BaseWindow]
        public ALSATO.EndOfChallengePopup endOfChallengePopup;
        [BaseWindow]
        public ALSATO.BuyUpgradePopup buyUpgradePopup;
        [BaseWindow]
        public ALSATO.SurveyPopup surveyPopup;

        [BaseWindow]
        public ALSATO.MainMenuWindow mainMenuWindow;

        [BaseWindow]
        public ALSATO.CreditsWindow creditsWindow;
        /// <summary>
        /// This is a second field of the same CreditsWindow type, so a separate credits window can
        /// be assigned for the end of the game.
        /// </summary>
        [BaseWindow]
        public ALSATO.CreditsWindow endOfGameCreditsWindow;
        [BaseWindow]
        public ALSATO.ProfileWindow profileWindow;
        [BaseWindow]
        public ALSATO.LanguageWindow languageWindow;
        [BaseWindow]
        public ALSATO.AchievementNotificationWindow achievementNotificationWindow;

        [BaseWindow]
        public CluePopup cluePopup;

        [BaseWindow]
        public PremiumPopup premiumPopup;
        /// <summary>
        /// Unlike the window fields, Blocker and popupScenes do not carry the BaseWindow attribute.
        /// </summary>
        public UI_Blocker Blocker;
        [BaseWindow]
        public TMPPopupDialog dialogPopup;
        [BaseWindow]public TMPInputDialog inputPopup;

        public ScenePath[] popupScenes;
    }
}
