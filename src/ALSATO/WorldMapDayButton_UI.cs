/*
 * Drives one level button on the world map, plus a companion component that defers its unlock
 * popup. Init restores the star, mouse and diamond icons from the saved level result without
 * animating. It shows the locked look while the prerequisite level has not displayed its unlock,
 * and it fires firstResultPlayed when a level first gains stars. ButtonAnimation later plays the
 * pending reveals and saves. A button whose prerequisite just got its first result runs Unlock,
 * which waits and then shows a popup or plays the unlock animation. Two shared profile integers
 * record unlock progress, so an interrupted unlock is noticed on the next enable. Unpurchased
 * levels get a padlock instance.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using ELRENOR;
using TMPro;

namespace ALSATO
{
    
    /// <summary>
    /// Keeps a profile flag for the sibling button; once SetReady sets it, the unlock popup appears
    /// the next time this object is enabled.
    /// </summary>
    [RequireComponent(typeof(WorldMapDayButton_UI))]
    class WorldmapButtonDelayedPopup : ELRENORMono
    {
        PlayerData.ProfileBool shouldShow;

        WorldMapDayButton_UI button;

        void OnEnable ()
        {
            // The flag is keyed by this GameObject's name, so objects with the same name share one
            // saved flag.
            this.shouldShow = new PlayerData.ProfileBool(this.name, false);
            
            if (this.shouldShow)
            {
                button = this.GetComponent<WorldMapDayButton_UI>();
                button.ShowUnlockPopup();
                // Cleared right after showing, so each SetReady produces the popup once.
                shouldShow.Value = false;
            }
        }
        
        
        /// <summary>
        /// Only persists the request; Unlock calls this after starting the unlock animation, and
        /// the popup waits for the next OnEnable.
        /// </summary>
        public void SetReady()
        {
            this.shouldShow.Value = true;
        }
    }
    
    public class WorldMapDayButton_UI : ELRENORMono
    {
        /// <summary>
        /// Chooses what OnUnlockFinished does after an unlock; a value outside these makes it throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public enum WhenUnlocked
        {
            OpenPlayPopup,
            DoNothing,
            SendUnlockEvent,
            SendUnlockAndOpenPlay
        }

        /// <summary>
        /// Level number of the last non-challenge unlock that began, while finishedUnlock holds the
        /// last one completed. Both are static and default to -1, so every button shares them.
        /// Example: Unlock sets started to 5, and the app closes before OnUnlockFinished. Finished
        /// stays at 4, so the next OnEnable sets unlockProblemDetected.
        /// </summary>
        static PlayerData.ProfileInt startedUnlock = new PlayerData.ProfileInt("WMB_startedUnlock", -1);
        static PlayerData.ProfileInt finishedUnlock = new PlayerData.ProfileInt("WMB_finishedUnlock", -1);

        /// <summary>
        /// Waits waitTime seconds of Time.time but keeps moving the deadline while preventPopups is
        /// set. Example: with 1.3 s and popups blocked for 5 s, it ends 1.3 s after the block
        /// lifts.
        /// </summary>
        public class CustomYield : CustomYieldInstruction
        {
            private float waitTime;
            private float endTime;

            public CustomYield(float time)
            {
                waitTime = time;
                endTime = time + Time.time;
            }

            public override bool keepWaiting
            {
                get
                {
                    if (WorldMapDayButton_UI.preventPopups)
                    {
                        endTime = Time.time + waitTime;
                        return true;
                    }

                    return Time.time < endTime;
                }
            }
        }

        /// <summary>
        /// FormerlySerializedAs keeps values saved under the old field name "balancing".
        /// </summary>
        [SerializeField, HideInInspector] [FormerlySerializedAs("balancing")]
        public Level level;
        /// <summary>
        /// The prerequisite button; when it is null, IsNext treats only level number 1 as next, and
        /// the button never listens for first results.
        /// </summary>
        [SerializeField]
        public WorldMapDayButton_UI mustBeCompleted;

        [SerializeField] UnityEngine.UI.Button button;

        [SerializeField] public GameObject unlockedButtonGroup;
        [SerializeField] private GameObject lockedButtonGroup;

        [SerializeField] Animator unlockAnimator;
        [SerializeField, Tooltip("Delay before unlocking next levels")]
        float nextLevelsUnlockDelay;

        [Tooltip("Delay before playing any animation")]
        public float animationDelay = 0.3f;

        [SerializeField, Tooltip("Delay after each star unlock")]
        float starUnlockDelay = 0.5f;
        [SerializeField, Tooltip("Delay before opening unlocked play menu")]
        float openPlayMenuDelay= 1.3f;

        [SerializeField] GameObject[] stars;
        [SerializeField] GameObject mouseFound;
        [SerializeField] GameObject diamondFound;
        [SerializeField] GameObject smallParticleVFX;

        [SerializeField] GameObject gameLockedPrefab;
        /// <summary>
        /// Passed to the level popup in OnButtonClicked; among the code here, only CheatUnlock
        /// writes it.
        /// </summary>
        [HideInInspector]
        public bool isLocked;

        [SerializeField] GameObject glow;

        [Space, SerializeField] UnlockPopup unlockPopupPrefab;

        [SerializeField, LocalizedText, ConditionalHideFunction(nameof(ShouldShowUnlockPopup), true)] string unlockedTitle;
        [SerializeField, LocalizedText, ConditionalHideFunction(nameof(ShouldShowUnlockPopup), true), TextArea] string unlockedMessage;
        [SerializeField, LocalizedText, ConditionalHideFunction(nameof(ShouldShowUnlockPopup), true), TextArea] string unlockedSecondMessage;
        [SerializeField, ConditionalHideFunction(nameof(ShouldShowUnlockPopup), true)] bool unlockedShowUnlocked = true;
        [SerializeField, ConditionalHideFunction(nameof(ShouldShowUnlockPopup), true)] Sprite unlockedSprite;
        /// <summary>
        /// Referenced by the ConditionalHideFunction attributes above, so the popup text fields
        /// only appear in the inspector when a popup prefab is set.
        /// </summary>
        public bool ShouldShowUnlockPopup()
        {
            return unlockPopupPrefab != null;
        }
        /// <summary>
        /// Any non-null object blocks unlock popups: CustomYield keeps extending its delay, and
        /// Unlock waits frame by frame. Being a Unity Object, a destroyed blocker also tests as
        /// false.
        /// </summary>
        public static Object preventPopups;
        /// <summary>
        /// Padlock instance created in OnEnable for an unpurchased level; OnDisable destroys it, so
        /// each enable builds a fresh one.
        /// </summary>
        GameObject myLock;
        /// <summary>
        /// Recomputed on each OnEnable; ButtonAnimation uses it to repeat an unlock event that
        /// never finished.
        /// </summary>
        bool unlockProblemDetected = false;

        [Space] public TextMeshProUGUI levelNumber;
        [SerializeField] bool dynamicTextMaterial = true;
        [SerializeField, ConditionalHide(nameof(dynamicTextMaterial))] Material levelNumberUnlockedMaterial;
        [SerializeField, ConditionalHide(nameof(dynamicTextMaterial))] Material levelNumberLockedMaterial;

        [Space, SerializeField]
        WhenUnlocked whenUnlocked;

        public WhenUnlocked ActionWhenUnlocked => whenUnlocked;

        /// <summary>
        /// Position zero based
        /// </summary>
        public int Page => transform.parent.parent.GetSiblingIndex();

        /// <summary>
        /// Loaded lazily by Init and CompletedAndPlayedResult through ??, so once set it is not
        /// reread there; ButtonAnimation reloads it from ScoreSystem.
        /// </summary>
        protected ScoreSystem.LevelResult levelResult;

        /// <summary>
        /// Number of stars currently shown; UnlockStars starts revealing from this index.
        /// </summary>
        int currentStars;

        /// <summary>
        /// A level counts as purchased when IAPManager reports it free, or when an AdsManager
        /// instance exists with UseAdsRemoteValue true. A missing level logs an error and counts as
        /// not purchased.
        /// </summary>
        protected bool LevelPurchased()
        {
            if (level == null)
            {
                Debug.LogError("No level on button " + name, this);
                return false;
            }

            var ads = Singleton<AdsManager>.Instance;
            return IAPManager.IsLevelFree(level) || (ads != null && ads.UseAdsRemoteValue);
        }

        private void Awake()
        {
            // Only buttons with a prerequisite need first-result events, because those events
            // start their Unlock.
            if (mustBeCompleted)
            {
                GameEventSystem.Events.firstResultPlayed.AddListener(OnFirstResultPlayed, this);
            }
            GameEventSystem.Events.OnPaywallClosed.AddListener(OnPaywallClosed, this);
        }

        void OnDestroy()
        {
            ELRENOR.GameEventSystem.UnregisterFromAllEvents(this);
        }

        /// <summary>
        /// Destroying the padlock here pairs with OnEnable creating one, so repeated enables never
        /// stack padlocks.
        /// </summary>
        void OnDisable()
        {
            if (myLock)
            {
                Destroy(myLock);
                myLock = null;
            }
        }

        public void OnEnable()
        {
            // Any difference means an unlock was started but OnUnlockFinished never recorded it.
            unlockProblemDetected = (startedUnlock.Value != finishedUnlock.Value);

            // Scrolls back to the page of the level last opened from a popup, and only when a
            // WorldMap_UI instance exists.
            if (WorldMap_UI.lastSelectedlevel == level && Singleton<WorldMap_UI>.Instance)
            {
                Singleton<WorldMap_UI>.Instance.GotoPage(this.Page);
            }

            // Purchased levels stop here; the remaining steps only handle the padlock or hiding
            // for unpurchased ones.
            if (LevelPurchased())
            {
                return;
            }

            if (gameLockedPrefab)
            {
                // Kept enabled so the locked level can still be tapped.
                button.enabled = true;

                myLock = Instantiate(gameLockedPrefab, transform);
                // Last sibling so the padlock draws above the button's other UI children.
                myLock.transform.SetAsLastSibling();
                myLock.transform.Reset();
                myLock.gameObject.SetActive(true);
                
                // The buy button, when the prefab has one, is told which level it sells.
                var buyGameButton = myLock.GetComponent<BuyGameButton>();
                if (buyGameButton)
                {
                    buyGameButton.level = level;
                }
            }
            else
            {
                // Without a padlock prefab, an unpurchased button is hidden entirely.
                gameObject.SetActive(false);
            }
        }

        void OnPaywallClosed()
        {
            CheckPadlockDestroy();
        }

        /// <summary>
        /// After the paywall closes, removes the padlock if the level became purchased. It then
        /// reapplies the locked look when the prerequisite has no result or has not displayed its
        /// unlock.
        /// </summary>
        void CheckPadlockDestroy()
        {
            if (LevelPurchased())
            {
                if (myLock)
                {
                    Destroy(myLock);

                    if (mustBeCompleted)
                    {
                        if (!ScoreSystem.HasLevelResult(mustBeCompleted.level) || !ScoreSystem.GetLevelResult(mustBeCompleted.level).unlockDisplay)
                        {
                            SetForLockedLevel();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Receives every button's first result and starts Unlock only when it belongs to this
        /// button's prerequisite level.
        /// </summary>
        void OnFirstResultPlayed(WorldMapDayButton_UI button)
        {
            if (button.level == mustBeCompleted.level)
            {
                StartCoroutine(Unlock());
            }
        }

        /// <summary>
        /// Plays pending reveals in order (stars, then mouse, then diamond), each only when a saved
        /// value differs from its displayed flag. It then updates the flags and saves once if
        /// anything changed. Example: with 1 star shown and starsReached 3, stars at indices 1 and
        /// 2 animate, and 3 is stored as previously reached.
        /// </summary>
        public System.Collections.IEnumerator ButtonAnimation()
        {
            // Get level result
            if (ScoreSystem.HasLevelResult(level))
            {
                levelResult = ScoreSystem.GetLevelResult(level);
            }
            else
            {
                levelResult = new ScoreSystem.LevelResult();
            }

            GameEventSystem.Events.winAnimationStarted.Invoke();
            var saveNeeded = false;

            // Stars
            if (levelResult.starsPreviouslyReached != levelResult.starsReached)
            {
                yield return UnlockStars(levelResult.starsReached);
                levelResult.starsPreviouslyReached = levelResult.starsReached;
                saveNeeded = true;
            }

            // Mouse found
            if (levelResult.mouseFound != levelResult.mouseDisplayedOnMap && !level.IsChallenge)
            {
                yield return PlayMouseUnlockAnimation();
                levelResult.mouseDisplayedOnMap = true;
                saveNeeded = true;
            }

            // Objective completed
            if (diamondFound != null && levelResult.objectiveCompleted != levelResult.objectiveDisplayedOnMap)
            {
                yield return PlayDiamondUnlockAnimation();
                levelResult.objectiveDisplayedOnMap = true;
                saveNeeded = true;
            }

            // reallyFinished, read by CompletedAndPlayedResult and IsNext, is set only here after
            // the reveals, so the following level becomes "next" only once this animation has run.
            if (levelResult.finished != levelResult.reallyFinished)
            {
                saveNeeded = true;
                levelResult.reallyFinished = true;
            }

            GameEventSystem.Events.winAnimationsFinished.Invoke();

            if (saveNeeded)
            {
                // unlockDisplay is what dependent buttons check in Init and CheckPadlockDestroy
                // before dropping their locked look.
                if (!levelResult.unlockDisplay)
                {
                    levelResult.unlockDisplay = true;
                }

                ScoreSystem.SaveLevelResult(level, levelResult);
            }
            
            // Recovers an interrupted unlock when this button is next, is not a challenge, a
            // mismatch was seen on enable, and its number is at or below the started one. Example:
            // started 5, finished 4, and button 5 is next, so unlockedPlayed fires again and
            // finished becomes 5.
            if (IsNext() && !level.IsChallenge && unlockProblemDetected && level.levelNumber <= startedUnlock)
            {
                GameEventSystem.Events.unlockedPlayed.Invoke(this);
                finishedUnlock.Value = Mathf.Max(level.levelNumber, finishedUnlock.Value);
            }
        }

        /// <summary>
        /// Restores the look from saved data without animating, leaving differences for
        /// ButtonAnimation and only saving the result unchanged when they exist.
        /// </summary>
        public override System.Collections.IEnumerator Init()
        {
            yield return base.Init();

            if (ScoreSystem.HasLevelResult(level))
            {
                var saveNeeded = false;

                // Reuses a result already loaded by CompletedAndPlayedResult.
                levelResult = levelResult ?? ScoreSystem.GetLevelResult(level);

                // Shows the previously reached stars, not the new ones, so UnlockStars can animate
                // the rest.
                SetForUnlockedLevel(levelResult.starsPreviouslyReached);
                
                if (mouseFound)
                {
                    mouseFound.SetActive(levelResult.mouseDisplayedOnMap);
                }
                
                if (!level.IsChallenge && diamondFound)
                {
                    diamondFound.SetActive(levelResult.objectiveDisplayedOnMap);
                }

                bool wasNewlyWon = false;
                if (levelResult.starsPreviouslyReached != levelResult.starsReached)
                {
                    // Only a change from zero stars counts as a first win; going from 1 to 3 is an
                    // improvement.
                    wasNewlyWon = (levelResult.starsPreviouslyReached == 0);
                    saveNeeded = true;
                }

                if (levelResult.mouseFound != levelResult.mouseDisplayedOnMap && !level.IsChallenge)
                {
                    if (levelResult.mouseFound)
                    {
                        // Fires on every Init while the mouse is found but not yet displayed,
                        // since only ButtonAnimation sets mouseDisplayedOnMap.
                        GameEventSystem.Events.mouseFoundOnLevel.Invoke(level);
                    }
                    saveNeeded = true;
                }

                if (levelResult.objectiveCompleted != levelResult.objectiveDisplayedOnMap)
                {
                    saveNeeded = true;
                }

                if (levelResult.finished != levelResult.reallyFinished)
                {
                    saveNeeded = true;
                }
                if (wasNewlyWon && levelResult.starsReached > 0)
                {
                    // This event makes the dependent button start its Unlock coroutine.
                    GameEventSystem.Events.firstResultPlayed.Invoke(this);
                }

                if (saveNeeded)
                {
                    ScoreSystem.SaveLevelResult(level, levelResult);
                }
            }
            else
            {
                if (mouseFound)
                {
                    mouseFound.SetActive(false);
                }
                if (diamondFound)
                {
                    diamondFound.SetActive(false);
                }

                // Buttons without a prerequisite are never set to the locked look here.
                if (mustBeCompleted)
                {
                    if (!ScoreSystem.HasLevelResult(mustBeCompleted.level) || !ScoreSystem.GetLevelResult(mustBeCompleted.level).unlockDisplay)
                    {
                        SetForLockedLevel();
                    }
                }

                // Glow marks the next playable non-challenge level that has no result yet.
                if (IsNext() && !level.IsChallenge)
                {
                    glow.SetActive(true);
                }
            }
        }

        /// <summary>
        /// A level is next when it is not yet completed-and-played, and either its prerequisite is,
        /// or it has no prerequisite and is level number 1.
        /// </summary>
        public bool IsNext()
        {
            var result = false;

            if (CompletedAndPlayedResult())
            {
                return false;
            }
            
            if (mustBeCompleted)
            {
                if (mustBeCompleted.CompletedAndPlayedResult())
                {
                    result = true;
                }
            }
            else
            if (level.levelNumber == 1)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// True only when a saved result exists with reallyFinished set, so a just-won level does
        /// not count until ButtonAnimation has run.
        /// </summary>
        public bool CompletedAndPlayedResult()
        {
            // Has played result
            if (!ScoreSystem.HasLevelResult(this.level))
            {
                return false;
            }

            levelResult = levelResult ?? ScoreSystem.GetLevelResult(this.level);
            return levelResult.reallyFinished;
        }

        /// <summary>
        /// Unpurchased levels do nothing; otherwise the popup-aware delay passes, and the level
        /// popup opens as if clicked.
        /// </summary>
        private System.Collections.IEnumerator AutoOpen()
        {
            if (LevelPurchased())
            {
                yield return new CustomYield(openPlayMenuDelay);

                OnButtonClicked();
            }
        }

        /// <summary>
        /// Runs the configured follow-up action. For non-challenge levels, it then records the
        /// unlock as finished, so finishedUnlock matches startedUnlock and the next enable sees no
        /// problem.
        /// </summary>
        public void OnUnlockFinished()
        {
            switch (whenUnlocked)
            {
                case WhenUnlocked.OpenPlayPopup:
                    StartCoroutine(this.AutoOpen());
                    break;
                
                case WhenUnlocked.SendUnlockEvent:
                    GameEventSystem.Events.unlockedPlayed.Invoke(this);
                    break;
                
                case WhenUnlocked.SendUnlockAndOpenPlay:
                    GameEventSystem.Events.unlockedPlayed.Invoke(this);
                    StartCoroutine(this.AutoOpen());
                    break;
                
                case WhenUnlocked.DoNothing:
                    break;

                default:
                    throw new System.ArgumentOutOfRangeException();
            }

            if (!level.IsChallenge)
            {
                finishedUnlock.Value = level.levelNumber;
            }
            if (glow)
            {
                glow.SetActive(true);
            }
        }

        /// <summary>
        /// Marks the unlock as started for non-challenge levels and waits nextLevelsUnlockDelay
        /// plus any popup block. It then either animates and defers the popup to the delayed-popup
        /// component, shows the popup now, or just animates when there is no popup prefab.
        /// </summary>
        private System.Collections.IEnumerator Unlock()
        {
            if (!level.IsChallenge)
            {
                startedUnlock.Value = level.levelNumber;
            }

            yield return new CustomYield(nextLevelsUnlockDelay);

            while (preventPopups)
            {
                yield return null;
            }

            if (unlockPopupPrefab)
            {
                var delayedPopup = GetComponent<WorldmapButtonDelayedPopup>();
                if (delayedPopup)
                {
                    PlayUnlockAnimation();
                    delayedPopup.SetReady();
                }
                else
                {
                    ShowUnlockPopup();
                }
            }
            else
            {
                PlayUnlockAnimation();
            }
        }

        public void ShowUnlockPopup()
        {
            var win = PopupManager.PopWindow(unlockPopupPrefab);
            // The unlock animation runs from the popup's callback, so the button is not animated
            // until the popup invokes it.
            win.Init(unlockedTitle, unlockedMessage, unlockedSecondMessage, unlockedShowUnlocked, unlockedSprite, () =>
            {
                PlayUnlockAnimation();
            });
        }

        /// <summary>
        /// Marks every button in the scene won with one star, without sending the first-result
        /// event.
        /// </summary>
        [CheatFunction(CheatCategory.Data)]
        static void WinAllLevels()
        {
            var buttons = GameObject.FindObjectsOfType<WorldMapDayButton_UI>();
            foreach (var button in buttons)
            {
                button.CheatWinLevel(sendAnimEvent: false, stars: 1);
            }
        }

        [CheatFunction(CheatCategory.Data)]
        static void WinLevel(CustomerLevel level)
        {
            var button = GetButtonForLevel(level);

            if (button)
            {
                button.CheatWinLevel(sendAnimEvent: true, stars: 1);
            }
        }

        static WorldMapDayButton_UI GetButtonForLevel(CustomerLevel level)
        {
            var buttons = GameObject.FindObjectsOfType<WorldMapDayButton_UI>();
            // Returns the first button whose level matches, or null when none does.
            return System.Linq.Enumerable.FirstOrDefault(buttons, b => b.level == level);
        }

        [CheatFunction(CheatCategory.Data)]
        static void UnlockLevel(CustomerLevel level)
        {
            var button = GetButtonForLevel(level);

            if (button)
            {
                button.CheatUnlock();
            }
        }

        /// <summary>
        /// Zeroes nextLevelsUnlockDelay only while StartCoroutine runs Unlock up to its first
        /// yield, where CustomYield captures the delay, and then restores it.
        /// </summary>
        void CheatUnlock()
        {
            isLocked = false;

            preventPopups = null;

            var previousDelay = this.nextLevelsUnlockDelay;
            this.nextLevelsUnlockDelay = 0;

            StartCoroutine(Unlock());

            this.nextLevelsUnlockDelay = previousDelay;

            Currency.Earn(Currency.eCurrency.diamond, 1);
        }

        [CheatFunction(CheatCategory.Data)]
        static void UnlockAllLevelsWith3Stars()
        {
            var buttons = GameObject.FindObjectsOfType<WorldMapDayButton_UI>();
            foreach (var button in buttons)
            {
                button.CheatWinLevel(sendAnimEvent: false, stars: 3);
            }
        }

        /// <summary>
        /// Writes a completed result with the given stars directly, marking it finished, really
        /// finished and unlock-displayed. It fires levelCompletedForTheFirstTime only when no stars
        /// were reached before. Level 1 also gets its objective completed, which leaves a diamond
        /// reveal pending for ButtonAnimation.
        /// </summary>
        void CheatWinLevel(bool sendAnimEvent, int stars = 1)
        {
            // Marks the intro as played under GameStart's key.
            PlayerData.SaveInt(GameStart.PLAYED_INTRO_KEY, 1);
            preventPopups = null;

            if (glow)
            {
                glow.SetActive(false);
            }

            var result = levelResult ?? new ScoreSystem.LevelResult();

            if (result.starsPreviouslyReached == 0)
            {
                GameEventSystem.Events.levelCompletedForTheFirstTime.Invoke(level);
            }

            result.starsPreviouslyReached = result.starsReached = stars;

            if (level.levelNumber == 1)
            {
                result.objectiveCompleted = true;
            }

            result.finished = result.reallyFinished = result.unlockDisplay = true;

            ScoreSystem.SaveLevelResult(level, result);
            SetForUnlockedLevel(stars);

            // Totals are recalculated because stars were written without going through play.
            ScoreSystem.RecalculateTotalStars();

            if (sendAnimEvent)
            {
                GameEventSystem.Events.firstResultPlayed.Invoke(this);
            }

            Currency.Earn(Currency.eCurrency.diamond, 1);
        }

        /// <summary>
        /// Shows one star, waits 2 s, then animates stars up to three, the diamond and the mouse in
        /// sequence.
        /// </summary>
        System.Collections.IEnumerator TestAddStars()
        {
            this.SetForUnlockedLevel(1);

            mouseFound.SetActive(false);
            diamondFound.SetActive(false);

            yield return new WaitForSeconds(2f);

            yield return this.UnlockStars(3);

            yield return this.PlayDiamondUnlockAnimation();

            yield return this.PlayMouseUnlockAnimation();
        }

        #region public
        public void SetLevel(Level p_level)
        {
            level = p_level;
        }

        public Level GetLevel()
        {
            return this.level;
        }
        /// <summary>
        /// Does nothing while any WorldMapLevelPopup exists. Purchased levels open the level popup
        /// for a CustomerLevel and the challenge popup for any other Level, named after the level,
        /// and the level is remembered so OnEnable can scroll back to it. Unpurchased levels open
        /// the paywall; the padlock is refreshed by the OnPaywallClosed event.
        /// </summary>
        public virtual void OnButtonClicked()
        {
            var popup = UnityEngine.Object.FindObjectOfType<WorldMapLevelPopup>();

            if (popup != null)
            {
                return;
            }
      
            if (LevelPurchased())
            {
                var popupName = "Level " + level.name + " popup";

                var chosenPopupPrefab =
                    (this.level is CustomerLevel)
                        ? Singleton<WorldMap_UI>.Instance.worldMapLevelPopup
                        : Singleton<WorldMap_UI>.Instance.worldMapChallengePopup;
                
                var popupWindow = PopupManager.PopWindow(chosenPopupPrefab, strictTypeReuse: false, wantedCanvas: null, renameTo: popupName);
                popupWindow.InitWithLevel(this.level, levelResult, isLocked);

                WorldMap_UI.lastSelectedlevel = level;
            }
            else
            {
                IAPManager.ShowPaywall((b) =>
                {
                });
            }
        }
        #endregion



        #region private
        void SetForLockedLevel()
        {
            lockedButtonGroup.SetActive(true);
            unlockedButtonGroup.SetActive(false);

            // In the locked look, the button is clickable only when the level is not purchased.
            button.enabled = !LevelPurchased();

            if (this.dynamicTextMaterial)
            {
                this.ChangeTextColor();
            }
        }

        void SetForUnlockedLevel(int p_currentStars = 0)
        {
            lockedButtonGroup.SetActive(false);
            unlockedButtonGroup.SetActive(true);

            button.enabled = true;

            currentStars = p_currentStars;

            if(dynamicTextMaterial)
            {
                ChangeTextColor();
            }

            // Star counts above stars.Length are clipped to the available star objects.
            for (int i = 0; i < currentStars; i++)
            {
                if (i < stars.Length)
                {
                    stars[i].SetActive(true);
                }
            }
        }
        
        /// <summary>
        /// Reveals stars at indices currentStars to newStars - 1, one every starUnlockDelay, with
        /// VFX, events and a sound per index; newStars must not exceed stars.Length.
        /// </summary>
        System.Collections.IEnumerator UnlockStars(int newStars)
        {
            // Reports how many stars are newly revealed; for example, 1 shown and 3 reached
            // reports 2.
            GameEventSystem.Events.totalArtefactUnlocked.Invoke(newStars - currentStars);

            for (int i = currentStars; i < newStars; i++)
            {
                stars[i].SetActive(true);

                // Small particle VFX
                if (smallParticleVFX)
                {
                    var vfx = GameObject.Instantiate(smallParticleVFX, transformCached).GetComponent<RectTransform>();

                    vfx.anchoredPosition = stars[i].transform.localPosition;
                    vfx.rotation = stars[i].transform.localRotation;
                }

                GameEventSystem.Events.artefactUnlockedID.Invoke(i);
                GameEventSystem.Events.onArtefactsUnlocked.Invoke(stars[i].transform);

                SFXSingletonPlayer.StaticPlay(GetStarUnlockSFX(i), ScriptableObjectSingleton<SoundParameters>.Instance.worldMapAMG);
                
                yield return new WaitForSeconds(starUnlockDelay);
            }
            yield return null;
        }

        /// <summary>
        /// Index 0 gets the first-star sound, index 1 the second, and any other index the third.
        /// </summary>
        SFX GetStarUnlockSFX(int starIndex)
        {
            if (starIndex == 0)
                return ScriptableObjectSingleton<SoundParameters>.Instance.mapFirstStarSFX;
            if (starIndex == 1)
                return ScriptableObjectSingleton<SoundParameters>.Instance.mapSecondStarSFX;
            else
                return ScriptableObjectSingleton<SoundParameters>.Instance.mapThirdSFX;
        }

        /// <summary>
        /// Scrolls to this button's page; once the scroll settles and GotoPage's 1.5 s wait passes,
        /// it enables the unlock animator and the button. Unpurchased levels, or a missing map,
        /// skip it.
        /// </summary>
        void PlayUnlockAnimation()
        {
            if (LevelPurchased() && Singleton<WorldMap_UI>.Instance)
            {
                this.StartCoroutine(Singleton<WorldMap_UI>.Instance.GotoPage(this.Page, () =>
                {
                    unlockAnimator.enabled = true;
                    button.enabled = true;
                }));
            }
        }
        public virtual void UnlockLevel()
        {
            unlockAnimator.enabled = true;
            button.enabled = true;
            
            // Reports the prerequisite's level number, or 1 when there is no prerequisite.
            GameEventSystem.Events.levelUnlocked.Invoke(mustBeCompleted ? mustBeCompleted.level.levelNumber : 1);

            glow.SetActive(true);
        }

        System.Collections.IEnumerator PlayDiamondUnlockAnimation()
        {
            diamondFound.SetActive(true);
            diamondFound.GetComponent<Animator>().enabled = true;

            yield return new WaitForSeconds(starUnlockDelay);
        }
        System.Collections.IEnumerator PlayMouseUnlockAnimation()
        {
            mouseFound.SetActive(true);
            mouseFound.GetComponent<Animator>().enabled = true;

            yield return new WaitForSeconds(starUnlockDelay);
        }

        /// <summary>
        /// The unlocked material applies as soon as any result is saved, regardless of stars.
        /// </summary>
        void ChangeTextColor()
        {
            if (!dynamicTextMaterial)
                return;

            levelNumber.fontMaterial = ScoreSystem.HasLevelResult(level) ? levelNumberUnlockedMaterial : levelNumberLockedMaterial;
        }
        #endregion
    }
}
