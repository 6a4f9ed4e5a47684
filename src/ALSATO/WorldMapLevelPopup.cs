/*
 * World map popup that describes one level and starts it. InitWithLevel stores the level and fills
 * the score bar for customer levels. For non-challenge levels it shows the mouse-found and
 * objective badges from the saved result. It then picks the play-only or play-and-buy button group
 * and fills the text and picture through the overridable InitInfos. A coroutine checks the world
 * map's popup block flag every frame and destroys the popup once it is set. Pressing play starts
 * the level and closes the popup without the usual closing sound.
 */
using ELRENOR;
using TMPro;
using System;
using UnityEngine;
using ALSATO.LevelScheduling;
using UnityEngine.UI;
using System.Collections;

namespace ALSATO
{
    public class WorldMapLevelPopup : PopupBaseWindow
    {
        [System.Serializable]
        private struct SpriteForLocation
        {
            public UnityEngine.Sprite sprite;
            public string locationName;
        }

        [UnityEngine.SerializeField]
        private GameObject foundMouse;
        [UnityEngine.SerializeField]
        private GameObject challengeCompleted;
        [UnityEngine.SerializeField]
        protected TextMeshProUGUI levelNumberText;
        [UnityEngine.SerializeField]
        protected TextMeshProUGUI levelTitleText;
        [UnityEngine.SerializeField]
        private TextMeshProUGUI objectiveDescriptionText;
        [UnityEngine.SerializeField]
        private ScoreBar_WorldMap scoreBar;

        [UnityEngine.SerializeField]
        private GameObject onlyPlayButtonGroup;
        [UnityEngine.SerializeField]
        private GameObject playAndBuyButtonGroup;
        [UnityEngine.SerializeField]
        protected Image locationImage;
        [UnityEngine.SerializeField]
        private SpriteForLocation[] spriteForLocations;

        /// <summary>
        /// Set only by the play button, so that closing the popup to start a level skips the
        /// closing sound.
        /// </summary>
        private bool leavingWorldMap = false;

        private Level level;

        public void InitWithLevel(Level p_level, ScoreSystem.LevelResult result, bool _isLocked)
        {
            leavingWorldMap = false;
            // The field must be set before InitInfos, which reads the location from it rather than
            // from the parameter.
            level = p_level;
            name = "Level " + p_level.name + " popup";

            if (p_level is CustomerLevel)
            {
                scoreBar.InitWithLevel(level);
            }

            if (result != null)
            {
                if (p_level is CustomerLevel)
                {
                    scoreBar.SetForResult(result);
                }
                // Badge references are optional and are skipped when unassigned; challenge levels
                // leave them as they are.
                if (!p_level.IsChallenge)
                {
                    if (foundMouse)
                    {
                        foundMouse.SetActive(result.mouseFound);
                    }
                    if (challengeCompleted)
                    {
                        challengeCompleted.SetActive(result.objectiveCompleted);
                    }
                }
            }
            else
            {
                // Without a saved result, both badges are turned off and the score bar gets a null
                // result.
                if (!p_level.IsChallenge)
                {
                    if (foundMouse)
                    {
                        foundMouse.SetActive(false);
                    }
                    if (challengeCompleted)
                    {
                        challengeCompleted.SetActive(false);
                    }
                }
                if (p_level is CustomerLevel)
                {
                    scoreBar.SetForResult(null);
                }
            }

            SetButtons(level: p_level);

            // Populate level informations
            InitInfos(p_level);

            StartCoroutine(routine: SuicideIfForbidden());
        }

                protected virtual void InitInfos(Level p_level)
        {
            levelTitleText.text = Localization.Localize(key: p_level.location.displayName);
            levelNumberText.text = Localization.Localize("GUI_Global_LevelName").Replace("%", p_level.levelNumber.ToString("00"));
            locationImage.overrideSprite = GetLocationImage(level.location);
            if (objectiveDescriptionText)
            {
                objectiveDescriptionText.text = Localization.Localize(key: p_level.Description);
            }
        }

        private void SetButtons(Level level)
        {
            // Each call sets the two groups to opposite states: play only when the level is free,
            // play and buy otherwise.
            var isLevelFree = IAPManager.IsLevelFree(level: level);

            if (onlyPlayButtonGroup)
            {
                onlyPlayButtonGroup.SetActive(isLevelFree);
            }

            if (playAndBuyButtonGroup)
            {
                playAndBuyButtonGroup.SetActive(!isLevelFree);
            }
        }

        private UnityEngine.Sprite GetLocationImage(Location location)
        {
            foreach (var spriteForLocation in spriteForLocations)
            {
                // Matches by the location's name. With no match it returns null, and assigning
                // null to overrideSprite leaves the Image showing its own sprite.
                if (spriteForLocation.locationName == location.name)
                    return spriteForLocation.sprite;
            }
            return null;
        }

        private IEnumerator SuicideIfForbidden()
        {
            while (true)
            {
                // Waits a frame before each check, so the popup always survives its first frame;
                // the loop ends only when the object is destroyed.
                yield return null;
                if (WorldMapDayButton_UI.preventPopups)
                {
                    Destroy(obj: gameObject);
                }
            }
        }

        protected override void PlayOnClosedSFX()
        {
            if (!leavingWorldMap)
            {
                base.PlayOnClosedSFX();
            }
        }

        public void OnPlayButtonPressed()
        {
            if (level != null)
            {
                leavingWorldMap = true;
                LevelsManifest.StartLevel(level: level);
                Close();
            }
        }
        public void OnBuyButtonPressed()
        {
            // The callback's flag is true when the paywall was canceled. Otherwise the buttons are
            // rebuilt so they match what IsLevelFree now reports.
            IAPManager.ShowPaywall(onPaywallCanceled: (bool canceled) =>
            {
                if (!canceled)
                {
                    SetButtons(level: level);
                }
            });
        }
    }
}
