/*
 * Singleton controller for the paged world-map scroll view. Init fetches the ScrollRect and
 * ScrollSnap, jumps to the page requested through GotoPage(int), localizes chapter titles and
 * raises worldMapOpened. When useSingleTitle is on, LateUpdate follows the snapped page and
 * cross-fades a shared title to that page's location name. The last opened level is stored by name
 * in the player profile and resolved back through the levels manifest.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using ELRENOR;
using RTL;
using TMPro;
using UnityEngine.Serialization;



namespace ALSATO
{
    public class WorldMap_UI : Singleton<WorldMap_UI>
    {
        [SerializeField] private bool useSingleTitle;
        [SerializeField, ConditionalHide(nameof(useSingleTitle))] private TextMeshProUGUI titleText;

        [SerializeField, ConditionalHide(nameof(useSingleTitle))] private float titleTransitionSpeed = 1f;
        [SerializeField, ConditionalHide(nameof(useSingleTitle))] private Location[] locations;

        [SerializeField] private TextMeshPro[] chapterTitles;
        
        [SerializeField] private Location mainMenu;

        [SerializeField]
        public WorldMapLevelPopup worldMapLevelPopup;
        
        [SerializeField]
        public WorldMapLevelPopup worldMapChallengePopup;

        
        ScrollSnap scrollSnap;
        ScrollRect scrollRect;
        /// <summary>
        /// Remembers a GotoPage request made before Init, which then applies it.
        /// </summary>
        int wantedPage = 0;
        /// <summary>
        /// -1 matches no page, so the first DisplayLocationName always sets a title.
        /// </summary>
        int displayedPage = -1;

        private const string LAST_LEVEL_PLAYED_KEY = "LAST_PLAYED_LEVEL";

        public override System.Collections.IEnumerator Init()
        {
            scrollRect = this.GetComponent<ScrollRect>();
            scrollSnap = this.GetComponent<ScrollSnap>();

            scrollSnap.ChangePage(wantedPage);
            scrollSnap.ResetPage();
            
            LocalizeChapterTitles();

            ELRENOR.GameEventSystem.Events.worldMapOpened.Invoke();

            return base.Init();
        }

        void LocalizeChapterTitles()
        {
            for(int i=0; i<chapterTitles.Length; i++)
            {
                // "%" in the localized text becomes the 1-based chapter number; index 0 shows 1.
                chapterTitles[i].SetText(Localization.Localize("GUI_WorldMap_Chapter").Replace("%", (i + 1).ToString("0")));
            }
        }

        void DisplayLocationName()
        {
            int logicalPage = scrollSnap.CurrentPage();

            if (displayedPage == logicalPage)
            {
                return;
            }

            displayedPage = logicalPage;
            string title = "";

            // More pages than locations logs a warning, and the title fades to empty.
            if (displayedPage >= locations.Length)
            {
                Debug.LogWarning("You haven't set enough locations in WorldMap_UI compared to the number of pages you need to display");
            }
            else
            {
                title = Localization.Localize(locations[displayedPage].displayName);
            }
            
            // Cancels any fade still running so two fades do not fight over the alpha; this stops
            // every coroutine on this component.
            this.StopAllCoroutines();
            this.StartCoroutine(this.SetTitleText(title));
        }
        
        /// <summary>
        /// Alpha moves by titleTransitionSpeed per frame, not per second: at 0.25, it fades out in
        /// 4 frames and in over 4, while the default of 1 switches in one frame each way.
        /// </summary>
        System.Collections.IEnumerator SetTitleText(string title)
        {
            var titleColor = titleText.color;
            var wantedAlpha = 1f;
            while (wantedAlpha > 0)
            {
                wantedAlpha = Mathf.Clamp01(wantedAlpha - titleTransitionSpeed);
                titleColor.a = wantedAlpha;
                titleText.color = titleColor;
                yield return new WaitForEndOfFrame();
            }

            titleText.text = title;
            
            while (wantedAlpha < 1f)
            {
                wantedAlpha = Mathf.Clamp01(wantedAlpha + titleTransitionSpeed);
                titleColor.a = wantedAlpha;
                titleText.color = titleColor;
                yield return new WaitForEndOfFrame();
            }

            yield return null;
        }

        static PlayerData.ProfileString lastSelectedLevelName = new PlayerData.ProfileString(LAST_LEVEL_PLAYED_KEY);

        public static Level lastSelectedlevel
        {
            get
            {
                // An empty stored name means no level was selected.
                if (string.IsNullOrEmpty(lastSelectedLevelName))
                {
                    return null;
                }

                var manifest = ScriptableObjectSingleton<LevelsManifest>.Instance;
                if (manifest)
                {
                    return manifest.GetLevelByName(lastSelectedLevelName);
                }

                return null;
            }
            set
            {
                // Stored by name so it persists across sessions; the getter resolves it through
                // the manifest and returns null if the manifest is missing.
                lastSelectedLevelName.Value = value.name;
            }
        }


        void LateUpdate()
        {
            if (!useSingleTitle)
            {
                return;
            }

            DisplayLocationName();
        }

        public float GetHorizontalNormalizedValue()
        {
            return scrollRect.horizontalNormalizedPosition;
        }

        public int CurrentPage
        {
            get
            {
                // Returns 0 before Init has fetched the ScrollSnap.
                if (!scrollSnap)
                {
                    return 0;
                }

                return scrollSnap.CurrentPage();
            }
        }

        /// <summary>
        /// Polls each frame until the snap reports the page, waits 1.5 s, then calls onFinished; if
        /// that page is never reached, the callback never runs.
        /// </summary>
        public System.Collections.IEnumerator GotoPage(int page, System.Action onFinished)
        {
            scrollSnap.ChangePage(page);
            while (scrollSnap.CurrentPage() != page)
            {
                yield return null;
            }

            yield return new WaitForSeconds(1.5f);
            onFinished();
        }

        /// <summary>
        /// Before Init, scrollSnap is null, so only wantedPage is stored for Init to apply.
        /// </summary>
        public void GotoPage(int page)
        {
            this.wantedPage = page;
            if (scrollSnap)
            {
                scrollSnap.ChangePage(this.wantedPage);
                scrollSnap.ResetPage();
            }
        }

        public void GotoMainMenu()
        {
            LevelsManifest.GotoLocation(mainMenu);
        }
    }
}
