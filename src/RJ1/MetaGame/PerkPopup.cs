/*
 * Popup that presents one god perk in one of three modes. InitForUpdate shows the previous and new
 * level side by side with the gain, InitForInfo shows the current level, and InitForUnlock
 * retitles the popup as an unlock. Every mode runs InitLore, which stores the GodPerkInfo the tip
 * panel later reads. OpenDescription and CloseDescription cross-fade between the main content and
 * that tip panel. One of the Init methods must run before closing, since OnClosing uses the
 * controller reference they store to unfocus its ring.
 */
using System;
using DG.Tweening;
using ELRENOR;
using ELRENOR.GUIEffect;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace RJ1.MetaGame
{
    internal class PerkPopup : PopupBaseWindow
    {
        [SerializeField]
        private TextMeshProUGUI title;
        [SerializeField]
        private Image godIcon;
        [SerializeField]
        private TextMeshProUGUI loreText;
        [SerializeField]
        private Transform updateRoot;
        [SerializeField]
        private TextMeshProUGUI perkDescription;
        [SerializeField]
        private TextMeshProUGUI deltaText;
        [SerializeField]
        private ImageAndText upgradeFrom;
        [SerializeField]
        private ImageAndText upgradeTo;
        [SerializeField]
        private Transform infoRoot;
        [SerializeField]
        private ImageAndText baseInfo;
        [SerializeField]
        private GameObject ftue;
        [SerializeField]
        private TextMeshProUGUI ftueDescription;
        [SerializeField]
        private Image ftueImage;
        [SerializeField]
        private Button ftueButton;
        [SerializeField]
        private CanvasGroup ftueCanvasGroup;
        [SerializeField]
        private CanvasGroup mainCanvasGroup;

        [Serializable]
        private struct ImageAndText
        {
            public Image image;
            public TextMeshProUGUI text;

            /// <summary>
            /// Negative values are clamped to 0, and the text is optional. Values 0 and 1 have
            /// their own localization keys, while larger ones share an "n" key whose "%" is
            /// replaced by the number: Ares at 3 uses "GUI_Perk_Ares_n" with "%" turned into "3".
            /// </summary>
            public void Fill(Sprite sprite, string godName, int value)
            {
                value = value < 0 ? 0 : value;
                image.sprite = sprite;
                if (!text)
                {
                    return;
                }

                var textValue = Localization.Localize($"GUI_Perk_{godName}_{(value > 1 ? "n" : value.ToString())}");
                if (value > 1)
                {
                    textValue = textValue.Replace("%", value.ToString());
                }
                text.SetText(textValue ?? "");
            }
        }
        
        [Space] [SerializeField] 
        private TutorialByPerk[] additionalTutorialTexts;
        
        [Serializable]
        private struct TutorialByPerk
        {
            public GameObject textGO;
            public string godName;
        }

        private GodPerkInfo perkInfo;

        [SerializeField] 
        private float ftueOpenDuration = 0.25f;

        private MetaGameController metaGame;
        
        
        /// <summary>
        /// ftueCanvasGroup falls back to the component on ftue when not assigned, and the title is
        /// only filled when one is present.
        /// </summary>
        private void InitLore(GodPerkInfo info)
        {
            perkInfo = info;
            if (!ftueCanvasGroup)
            {
                ftueCanvasGroup = ftue.GetComponent<CanvasGroup>();
            }
            if (title)
            {
                title.SetText(Localization.Localize("GUI_Metagame_" + info.godName + "_Name"));
            }
            
            loreText.SetText(Localization.Localize("GUI_Metagame_" + info.godName + "_Lore"));
            perkDescription.SetText(Localization.Localize("GUI_Perk_" + info.godName + "_Description"));
            godIcon.sprite = info.godIcon;

            InitAdditionalTutorialText(info);

        }
        
        public void InitForUpdate(GodPerk perk, GodPerkInfo info, MetaGameController metaGame)
        {
            updateRoot.gameObject.SetActive(true);
            ftue.SetActive(false);
            InitLore(info);
            
            // Needs a Level of at least 1, which OpenPerkPopup guarantees, plus display values and
            // sprites for both levels. Example: display values of 5 and then 8 give "+3".
            var level = perk.Level;
            var previousLevel = level - 1;
            
            var fromValue = perk.perLevelDisplayValue[previousLevel];
            var toValue = perk.perLevelDisplayValue[level];
            
            upgradeFrom.Fill(info.perLevelSprite[previousLevel], info.godName, fromValue);
            upgradeTo.Fill(info.perLevelSprite[level], info.godName,  toValue);

            deltaText.SetText($"+{toValue - fromValue}");
            
            
            this.metaGame = metaGame;
          
        }

        /// <summary>
        /// Only the first entry matching the god is activated; other entries are left as they are.
        /// </summary>
        private void InitAdditionalTutorialText(GodPerkInfo info)
        {
            foreach (var tutorialByPerk in additionalTutorialTexts)
            {
                if (tutorialByPerk.godName != info.godName)
                {
                    continue;
                }

                tutorialByPerk.textGO.SetActive(true);
                return;
            }
        }
        
        /// <summary>
        /// Listeners are cleared before CloseDescription is added, so repeated opens don't stack
        /// handlers. The tip panel starts transparent and fades in while the main content fades out
        /// over ftueOpenDuration.
        /// </summary>
        public void OpenDescription()
        {
            ftue.SetActive(true);
            SetFTUEInfos();
            ftueButton.onClick.RemoveAllListeners();
            ftueButton.onClick.AddListener(CloseDescription);
            
            ftueCanvasGroup.alpha = 0f;
            ftueCanvasGroup.DOFade(1f, ftueOpenDuration);
            mainCanvasGroup.DOFade(0f, ftueOpenDuration);
        }

        private void SetFTUEInfos()
        {
            ftueImage.sprite = perkInfo.tipSprite;
            ftueDescription.SetText(Localization.Localize("GUI_Perk_" + perkInfo.godName + "_Tip"));
        }

        public void CloseDescription()
        {
            // ftue is deactivated only after its fade-out finishes, so it stays visible while
            // fading.
            ftueCanvasGroup.DOFade(0f, ftueOpenDuration).OnComplete(() => { ftue.SetActive(false); }); 
            mainCanvasGroup.DOFade(1f, ftueOpenDuration);
    
        }
        
        public void InitForInfo(GodPerk perk, GodPerkInfo info, MetaGameController metaGame)
        {
            ftue.SetActive(false);
            InitLore(info);
            updateRoot.gameObject.SetActive(false);
            infoRoot.gameObject.SetActive(true);
            var level = perk.Level;
            baseInfo.Fill(info.perLevelSprite[level], info.godName, perk.perLevelDisplayValue[level]);
            this.metaGame = metaGame;
        }

        public void InitForUnlock(GodPerk perk, GodPerkInfo info, MetaGameController metaGame)
        {
            ftue.SetActive(false);
            infoRoot.gameObject.SetActive(true);
            InitLore(info);

            // Replaces the name title set by InitLore with the unlock message, inserting the god's
            // localized name at "%godname%".
            title.SetText(Localization.Localize("GUI_Metagame_Unlocked").Replace("%godname%", Localization.Localize("GUI_Metagame_" + info.godName + "_Name")));
            perkDescription.SetText(Localization.Localize("GUI_Perk_" + info.godName + "_Description"));
            
            // Fills the tip panel now, although ftue stays hidden until OpenDescription.
            SetFTUEInfos();
            
            var level = perk.Level;
            baseInfo.Fill(info.perLevelSprite[level], info.godName, perk.perLevelDisplayValue[level]);
            this.metaGame = metaGame;
        }

        public override void OnClosing()
        {
            // Unfocuses the controller's ring 0.45 s after closing starts.
            metaGame.DelayedFocus(false, 0.45f);
            base.OnClosing();
        }
    }
}
