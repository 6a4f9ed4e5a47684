/*
 * Result screen popup for the end of a customer level. It fills the location title and a
 * zero-padded level number from the scheduler's current level. It sets the continue and restart
 * buttons from the stars obtained, and keeps both disabled from the start of opening until it has
 * opened, so neither can be pressed mid-animation. After the base score fill finishes, a found
 * mouse turns on the mouse reward's animator and plays its sound.
 */
using DG.Tweening;
using ELRENOR;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ALSATO
{
    public class EndOfCustomerLevelPopup : ResultScreenPopup
    {
        #pragma warning disable 0649

        [SerializeField] GameObject mouseReward;
        [SerializeField] Button continueButton;
        [SerializeField] Button restartButton;

        [Space]
        [SerializeField] TextMeshProUGUI locationTitleText;
        [SerializeField] TextMeshProUGUI levelNumberText;

        [Space]
        [SerializeField] TextMeshProUGUI continueText;
        [SerializeField, LocalizedText] string continueKey;
        [SerializeField, LocalizedText] string backToMapKey;
#pragma warning restore 0649

        public override void Initialize()
        {
            base.Initialize();
            InitTexts(LevelScheduling.LevelScheduler.Instance.CurrentLevel);
        }

        public override void OnOpening()
        {
            restartButton.enabled = false;
            continueButton.enabled = false;
            SetButtons();
            base.OnOpening();
        }

        public override void OnOpened()
        {
            restartButton.enabled = true;
            continueButton.enabled = true;
            base.OnOpened();
        }

        protected override IEnumerator FillScore()
        {
            yield return base.FillScore();

            // This runs only after the base score fill coroutine has completed, so the mouse
            // reward comes last; a missing reward object or animator simply skips it.
            if (AutoSingleton<ScoreSystem>.Instance.HasFoundMouse && mouseReward != null)
            {
                var animator = mouseReward.GetComponent<Animator>();
                if (animator != null)
                {
                    animator.enabled = AutoSingleton<ScoreSystem>.Instance.HasFoundMouse;
                    SFXSingletonPlayer.StaticPlay(
                        ScriptableObjectSingleton<SoundParameters>.Instance.mousePopsSFX,
                        ScriptableObjectSingleton<SoundParameters>.Instance.resultScreenAMG);
                }
            }
        }

        protected virtual void InitTexts(Level currentLevel)
        {
            locationTitleText.text = Localization.Localize(currentLevel.location.displayName);
            // The localized level label contains a % placeholder that is replaced by the two-digit
            // level number, so level 3 shows as 03.
            levelNumberText.text = Localization.Localize("GUI_Global_LevelName").Replace("%", currentLevel.levelNumber.ToString("00"));
        }
        
        void SetButtons()
        {
            // On level 1 the restart button is hidden.
            if (LevelScheduling.LevelScheduler.Instance.CurrentLevel.levelNumber == 1)
            {
                restartButton.gameObject.SetActive(false);
            }
            
            // With zero stars the button reads as a return to the map instead of continue.
            continueText.SetText(Localization.Localize(starsObtained == 0 ? backToMapKey: continueKey));

            if (starsObtained == 0)
            {
                // Making the restart button the last sibling changes its place in the layout and
                // draws it above its siblings.
                restartButton.transform.SetAsLastSibling();
            }
        }
    }
}
