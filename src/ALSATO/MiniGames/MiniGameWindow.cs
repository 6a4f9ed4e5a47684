/*
 * Base window for every minigame. A subclass's InitMiniGameWindow calls BaseInit, which picks a
 * preset, copies its heart thresholds and its duration, builds or reuses the top bar, and waits
 * for the bar's begin flag before showing any tutorial. Each frame, Update takes the elapsed
 * milliseconds off timeLeft unless the timer is stopped, a tutorial is running or the
 * unlimited-time cheat is on. When time runs out, OnGameFinished turns the remaining time into a
 * heart score and closes the window, or first drains the clock for challenges. From OnOpened until
 * Close or the next OnOpening, LateUpdate keeps the window fully visible.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ELRENOR;
using ELRENOR.Core;
using RTLTMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace ALSATO.MiniGames
{
    public abstract class MiniGameWindow : PopupBaseWindow
    {
        /// <summary>
        /// The one concrete preset class this window accepts: OnValidate nulls out presets of any
        /// other runtime type, and SelectPreset throws when asked for a different type.
        /// </summary>
        public abstract Type PresetType { get; }

        [HideInInspector]
        protected MiniGame owner;

        [HideInInspector]
        public bool isTutorial;

        #region Inspector Fields

        /// <summary>
        /// The three-type BaseInit hands this window to the animator's state behaviours, and
        /// OnOpening takes this object's CanvasGroup as the background group that is forced to
        /// alpha 1.
        /// </summary>
        [Header("Mini Game"), Space, Tooltip("The animator of the minigame itself ('Background' object)."), NotNull("You must have an animator on your minigame."), FormerlySerializedAs("backgroundAnimator"),
         SerializeField]
        protected Animator gameplayAnimator;
        /// <summary>
        /// Gates the "correct" and "incorrect" triggers in OnGameCorrect and OnGameIncorrect;
        /// OnGameCompleted fires "correct" whatever this says.
        /// </summary>
        [SerializeField, Tooltip("Should the window be animated during a correct or an incorrect answer?")]
        protected bool animatedFeedbacks;

        [Space, SerializeField]
        public MiniGameTopBar_UI topBar = null;

        /// <summary>
        /// If no parent is set when InternalInit creates a top bar, the window's own RectTransform
        /// is used.
        /// </summary>
        public RectTransform topBarParent;
        public MiniGameTopBar_UI topBarPrefabOverride;

        public bool disableTimer;
        [SerializeField]
        public LevelPresets[] levelPresets = null;

        /// <summary>
        /// Copied from the preset at init and used as the starting timeLeft, so it is counted in
        /// the same milliseconds that UpdateTimeLeftByFrame subtracts.
        /// </summary>
        [HideInInspector]
        public int gameDuration;

        /// <summary>
        /// Thresholds compared with timeLeft at the finish, one point for each threshold below it;
        /// for example {5000, 15000, 25000} with 18000 ms left scores 2.
        /// </summary>
        [HideInInspector]
        public int[] heartsTimes;

        [Header("Tutorial"), Space, SerializeField]
        protected MiniGamePreset tutorialPreset;
        [SerializeField]
        public Transform tutorialPosition = null;
        [SerializeField]
        public MinigameTutorial tutorialPrefab = null;

        [SerializeField]
        public MinigameTutorial.MinigameTutorialInfo tutorialInfo;

        [SerializeField]
        public bool mouseAndFingerControls = false;
        #endregion

        #region Locals

        /// <summary>
        /// When false and no bar is assigned, none is created; the timer still runs and
        /// UpdateTopBar does nothing.
        /// </summary>
        [SerializeField]
        private bool useTopBar = true;
        protected static int outlineWidthHash = Shader.PropertyToID("_OutlineWidth");

        protected Customer _customer = null;

        protected int timeLeft;
        protected int timeSpent;
        /// <summary>
        /// Sub-millisecond remainder carried from frame to frame, so the whole-millisecond steps
        /// taken off timeLeft add up to the real time.
        /// </summary>
        private float deltaMilliFraction;

        /// <summary>
        /// Set only when a preset is chosen at random for the current level; tutorial, explicit and
        /// fallback presets leave the earlier value.
        /// </summary>
        private MiniGamePreset.eMiniGameDifficulty selectedPresetDifficulty;

        private CanvasGroup tutoCanvasGroup;
        private CanvasGroup backgroundCanvasGroup;

        //used to trigger the minigame end via the top bar button
        [SerializeField]
        public bool manualQuit = false;

        [SerializeField]
        protected Sprite nodeSprite = null;
        /// <summary>
        /// Static, so the cheat affects every window at once; while true, Update skips all timing.
        /// </summary>
        public static bool moreTimeForMinigames = false;

        #endregion


        #region Cheats
        [EditorPrefs]
        static bool autoSelectMinigameWindow = false;

        [EditorPrefs("Force minigame tuto")]
        static bool forceMinigameTuto = false;

        /// <summary>
        /// Finishes the first window FindObjectOfType returns, through the cheat path, which skips
        /// the manualQuit detour.
        /// </summary>
        [CheatFunction(CheatCategory.InGame, true)]
        public static void FinishMiniGame()
        {
            var window = FindObjectOfType<MiniGameWindow>();
            if (window)
            {
                window.OnGameFinished(true);
            }
        }


        public static string MoreTimeDisplay()
        {
            if (moreTimeForMinigames) return "Minigames time unlimited";
            return "Minigames time normal";
        }

        [CheatFunction(CheatCategory.Time, true, CustomMenuDisplay = "MoreTimeDisplay")]
        public static void MoreTimeForMinigame()
        {
            moreTimeForMinigames = !moreTimeForMinigames;
        }

        [CheatFunction(CheatCategory.Global, true, CustomMenuDisplay = "ForceMinigameTuto")]
        public static void ToggleForceMinigameTuto()
        {
            forceMinigameTuto = !forceMinigameTuto;
        }

        public static bool ForceMinigameTuto()
        {
            return forceMinigameTuto;
        }

        #endregion

        /// <summary>
        /// True between OnOpened and Close or the next OnOpening; while it is set, LateUpdate
        /// overrides animated properties.
        /// </summary>
        private bool forceOpenProperties;

        public abstract void InitMiniGameWindow(MiniGame owner, Customer customer, MiniGamePreset preset = null);

        #region Virtual Functions
        public virtual void CheckIfCompleted()
        {
        }

        #endregion

        public LevelPresets[] getLevelPresets()
        {
            return levelPresets;
        }

        public void setPresets(LevelPresets[] presets)
        {
            levelPresets = presets;
        }

        /// <summary>
        /// Editor validation: GetType is compared exactly, so even subclasses of PresetType are
        /// logged and cleared; a null levelPresets array is skipped.
        /// </summary>
        void OnValidate()
        {
            if (levelPresets == null) return;
            for (int i = 0; i < levelPresets.Length; i++)
            {
                var presetsOfLevel = levelPresets[i];
                for (int j = 0; j < presetsOfLevel.presets.Length; j++)
                {
                    var preset = presetsOfLevel.presets[j];
                    if (preset == null) continue;
                    if (preset.GetType() != PresetType)
                    {
                        Debug.LogError("Expecting only " + PresetType.Name + " presets in " + name);
                        presetsOfLevel.presets[j] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Order: the tutorial preset when in tutorial and one is set, then the first entry for the
        /// current level whose randomly drawn preset is a T; a null draw falls through to later
        /// entries, and the fallback needs at least one entry with one preset.
        /// </summary>
        private T SelectPreset<T>() where T : MiniGamePreset
        {
            if (PresetType != typeof(T))
            {
                throw new ArgumentException("Wrong preset type requested");
            }

            if (IsInTutorial && tutorialPreset)
            {
                return tutorialPreset as T;
            }


            // With no scheduler the level is null, so only entries whose level is also null match.
            Level currentLevel = LevelScheduling.LevelScheduler.Instance?.CurrentLevel;
            for (int i = 0; i < levelPresets.Length; i++)
            {
                if (currentLevel != levelPresets[i].level) continue;

                if (levelPresets[i].presets.GetElementAtRandomIndex() is T preset)
                {
                    Debug.Log("Selected preset " + preset.name);
                    selectedPresetDifficulty = preset.difficulty;
                    return preset;
                }
            }

            return levelPresets[0].presets[0] as T;
        }

        private TPreset InternalInit<TPreset>(MiniGame wantedOwner, Customer customer, MiniGamePreset preset = null)
            where TPreset : MiniGamePreset
        {
            // Set first because SelectPreset's IsInTutorial reads owner.Tutorial.
            owner = wantedOwner;

            // An explicit preset skips selection and also decides isTutorial; otherwise isTutorial
            // keeps its earlier value.
            var currentPreset = preset ? preset : SelectPreset<TPreset>();

            if (preset)
            {
                isTutorial = preset.isTutorial;
            }

            heartsTimes = currentPreset.heartsTimes;
            gameDuration = currentPreset.GetGameDuration();

            _customer = customer;

            timeLeft = gameDuration;
            timeSpent = 0;


            if (!topBar && useTopBar)
            {
                MiniGameTopBar_UI prefab = topBarPrefabOverride ? topBarPrefabOverride : GameParameters.Instance.minigameTopbar;
                if (!topBarParent)
                {
                    topBarParent = GetComponent<RectTransform>();
                }

                topBar = UI_Helper.PopUIPrefabWithAnchors(prefab, topBarParent);
            }
            if (topBar)
            {
                // The thresholds and duration go in first, then the starting time, so the bar is
                // drawn full.
                topBar.InitWithTimes(heartsTimes, gameDuration, this);

                topBar.UpdateWithTimeLeft(timeLeft);

                if (nodeSprite)
                    topBar.nodeImage.overrideSprite = nodeSprite;
            }

            // Without a top bar the loop condition fails at once, and StartCoroutine runs
            // FetchTutorialStatus right away.
            StartCoroutine(WaitForTuto());

            UpdateTopBar();

            GameEventSystem.Events.miniGameStarted.Invoke(wantedOwner);

            // An explicit preset of another type makes this cast throw InvalidCastException.
            return (TPreset)currentPreset;
        }

        protected TPreset BaseInit<TPreset>(MiniGame owner, Customer customer, MiniGamePreset preset = null)
            where TPreset : MiniGamePreset
        {
            return InternalInit<TPreset>(owner, customer, preset);
        }

        /// <summary>
        /// Also gives this window to every TState behaviour on gameplayAnimator so states can reach
        /// it; the as-cast yields null if this window is not a TWindow.
        /// </summary>
        protected TPreset BaseInit<TPreset, TState, TWindow>(MiniGame owner, Customer customer, MiniGamePreset preset = null) where TPreset : MiniGamePreset where TState :
        BaseMinigameState<TWindow> where TWindow : MiniGameWindow
        {
            TPreset res = InternalInit<TPreset>(owner, customer, preset);

            if (gameplayAnimator)
            {
                var behaviours = gameplayAnimator.GetBehaviours<TState>();
                foreach (var behaviour in behaviours)
                {
                    behaviour.SetContext(this as TWindow);
                }
            }

            return res;
        }

        private IEnumerator WaitForTuto()
        {
            while (topBar && !topBar.beginMinigame)
                yield return null;
            FetchTutorialStatus();

            yield break;
        }

        public Animator GameplayAnimator => gameplayAnimator;

        #region EventsHandling
        /// <summary>
        /// The timer stays stopped during the opening animation and starts in OnOpened; the
        /// clear-level listener is removed again in Close or OnClearLevel.
        /// </summary>
        public override void OnOpening()
        {
            Debug.Log("On opening " + name);
            forceOpenProperties = false;
            if (gameplayAnimator)
            {
                backgroundCanvasGroup = gameplayAnimator.GetComponent<CanvasGroup>();
            }

            GameEventSystem.Events.onClearLevel.AddListener(OnClearLevel, this);

            stopUpdate = true;
            base.OnOpening();
        }

        /// <summary>
        /// Tears the window down directly without running Close, so OnClosed and the closed event
        /// are not raised.
        /// </summary>
        private void OnClearLevel()
        {
            GameEventSystem.UnregisterFromAllEvents(this);
            Destroy(gameObject);
        }

        /// <summary>
        /// Parsed as (tutorialPrefab &amp;&amp; owner.Tutorial) || cheat; the isTutorial field is
        /// not part of it, unlike in FetchTutorialStatus.
        /// </summary>
        public bool IsInTutorial => tutorialPrefab && owner.Tutorial || ForceMinigameTuto();

        /// <summary>
        /// Clearing the owner's flag means the next run of this minigame is not a tutorial.
        /// </summary>
        public override void OnClosed()
        {
            base.OnClosed();
            if (IsInTutorial)
            {
                owner.Tutorial = false;
            }

            GameEventSystem.Events.miniGameClosed.Invoke(owner);
        }

        public override void OnOpened()
        {
            stopUpdate = false;
            forceOpenProperties = true;
            base.OnOpened();
        }

        /// <summary>
        /// Runs after the animator each frame, so opening animations cannot leave the tutorial or
        /// background faded or the window moved.
        /// </summary>
        protected virtual void OverrideAnimatedProperties()
        {
            if (tutoCanvasGroup)
            {
                tutoCanvasGroup.alpha = 1;
            }

            if (backgroundCanvasGroup)
            {
                backgroundCanvasGroup.alpha = 1;
            }

            transform.Reset();
        }

        protected virtual void LateUpdate()
        {
            if (!forceOpenProperties) return;
            OverrideAnimatedProperties();
        }

        /// <summary>
        /// Unsubscribes and stops the timer and property forcing before the base close animation
        /// runs.
        /// </summary>
        public override void Close()
        {
            Debug.Log("Close " + name);
            GameEventSystem.UnregisterFromAllEvents(this);
            stopUpdate = true;
            forceOpenProperties = false;
            base.Close();
        }

        public override void Open()
        {
            Debug.Log("Open");

            // Minigame windows cannot be dismissed with the back button.
            closeOnBackButton = false;
            base.Open();
        }

        #endregion


        /// <summary>
        /// Broader test than IsInTutorial: the preset's isTutorial also counts here. With a prefab,
        /// it is placed under tutorialPosition and that object's CanvasGroup is kept for alpha
        /// forcing; without one, only the first additional tutorial is spawned.
        /// </summary>
        protected void FetchTutorialStatus()
        {
            if (isTutorial || owner.Tutorial || ForceMinigameTuto())
            {
                if (tutorialPrefab)
                {
                    tutoCanvasGroup = tutorialPosition.GetComponent<CanvasGroup>();
                    MinigameTutorial tuto = Instantiate(tutorialPrefab, tutorialPosition);
                    tuto.transform.Reset();
                    tuto.Init(tutorialInfo, mouseAndFingerControls, this);
                }
                else
                {
                    if (tutorialInfo.additionalTutorials.Length > 0)
                    {
                        Instantiate(tutorialInfo.additionalTutorials[0], transform);
                    }
                }
            }
        }

        protected bool stopUpdate { get; set; }

        #region Time

        protected virtual void Update()
        {
            if (stopUpdate || IsInTutorial || moreTimeForMinigames)
                return;

            UpdateTimeLeftByFrame();
        }

        // Counts the frame's time in whole milliseconds, carrying the fraction to the next frame.
        protected void UpdateTimeLeftByFrame()
        {
            // For example, at 60 fps about 16.67 ms arrive; 16 are taken and 0.67 carried, and the
            // next frame gives 17.34, so 17 are taken.
            deltaMilliFraction += Time.deltaTime * 1000;
            UpdateTimeLeft((int)deltaMilliFraction);
            deltaMilliFraction -= (int)deltaMilliFraction;
        }

        /// <summary>
        /// Ignored until an existing bar has initialised. The game ends only once timeLeft goes
        /// below zero, so landing exactly on 0 waits for a later step.
        /// </summary>
        protected virtual void UpdateTimeLeft(int deltaTimeMilli)
        {
            if (topBar && !topBar.hasInit) return;
            timeSpent += deltaTimeMilli;
            timeLeft -= deltaTimeMilli;
            UpdateTopBar();
            if (timeLeft < 0)
            {
                OnGameFinished(false);
            }
        }

        protected void UpdateTopBar()
        {
            if (topBar)
            {
                topBar.UpdateWithTimeLeft(timeLeft);
            }
        }
        #endregion

        #region Getters
        public MiniGamePreset.eMiniGameDifficulty GetPresetDifficulty()
        {
            return selectedPresetDifficulty;
        }

        public int GetTimeLeft()
        {
            return timeLeft;
        }

        public int GetTimeSpent()
        {
            return timeSpent;
        }

        public MiniGame GetOwner()
        {
            return owner;
        }
        #endregion

        #region Game state change

        /// <summary>
        /// The score counts the thresholds below timeLeft. A positive score raises the customer's
        /// mood, and for challenges it drains the clock through FillScore, which closes later. A
        /// zero score plays the failure sound only if there are thresholds.
        /// </summary>
        public virtual void OnGameFinished(bool viaCheat = false)
        {
            // The first non-cheat finish only enables the bar's close button and clears the flag,
            // and the timer keeps running, so the next call takes the normal path.
            if (!viaCheat && manualQuit)
            {
                topBar.ActivateCloseButton();
                manualQuit = false;
                return;
            }

            stopUpdate = true;
            owner.FinalScore = heartsTimes.Count(aHeartTime => aHeartTime < timeLeft);
            GameEventSystem.Events.miniGameAboutToClose.Invoke(this);
            if (owner.FinalScore > 0)
            {
                if (_customer)
                    _customer.mood.IncreaseMood(CustomerMood.MoodSource.MiniGame, owner.FinalScore);

                if (owner.isChallenge)
                {
                    owner.ChallengeScore = owner.FinalScore;
                    StartCoroutine(FillScore());
                    return;
                }
            }
            else if (heartsTimes.Length > 0)
            {
                OnGameFailed(owner.FinalScore);
            }

            Close();

            GameEventSystem.Events.miniGameFinished.Invoke(owner);
        }

        /// <summary>
        /// Takes challengeScoreSpeed per second off timeLeft, truncated each frame, until it
        /// reaches 0 or below; for example 20000 at 10000 per second lasts about two seconds, then
        /// the window closes.
        /// </summary>
        private IEnumerator FillScore()
        {
            var speed = GameParameters.Instance.challengeScoreSpeed;
            while (timeLeft > 0)
            {
                timeLeft = (int)(timeLeft - speed * Time.deltaTime);

                UpdateTopBar();
                yield return null;
            }

            Close();
            GameEventSystem.Events.miniGameFinished.Invoke(owner);
        }

        /// <summary>
        /// Guards OnGameCompleted so the sound, trigger and event happen once per window.
        /// </summary>
        bool completed;
        public virtual void OnGameCompleted()
        {
            if (completed) return;
            completed = true;
            stopUpdate = true;
            _animator.SetTrigger("correct");
            SFXSingletonPlayer.StaticPlay(SoundParameters.Instance.miniGameCompletedSFX, SoundParameters.Instance.miniGameAMG);
            GameEventSystem.Events.miniGameCompleted.Invoke(owner);
        }

        protected virtual void OnGameFailed(int score)
        {
            SFXSingletonPlayer.StaticPlay(SoundParameters.Instance.miniGameFailedSFX, SoundParameters.Instance.miniGameAMG);
        }

        public virtual void OnGameCorrect()
        {
            if (animatedFeedbacks)
                _animator.SetTrigger("correct");
            SFXSingletonPlayer.StaticPlay(SoundParameters.Instance.miniGameCorrectSFX, SoundParameters.Instance.miniGameAMG);
            GameEventSystem.Events.miniGameProgress.Invoke(owner);
        }

        /// <summary>
        /// Unlike the plain overload, this raises no progress event; it can skip the animation or
        /// the sound and spawns the named VFX at vfxPosition.
        /// </summary>
        public virtual void OnGameCorrect(Transform vfxPosition, string vfxName, bool playSound = true, bool dontAnimate = false)
        {
            if (animatedFeedbacks && !dontAnimate)
                _animator.SetTrigger("correct");
            if (playSound)
                SFXSingletonPlayer.StaticPlay(SoundParameters.Instance.miniGameCorrectSFX, SoundParameters.Instance.miniGameAMG);

            GameEventSystem.Events.vfx.Invoke(new VFXPosition(vfxPosition, vfxName));
        }

        public virtual void OnGameIncorrect()
        {
            if (animatedFeedbacks)
                _animator.SetTrigger("incorrect");
            SFXSingletonPlayer.StaticPlay(SoundParameters.Instance.miniGameIncorrectSFX, SoundParameters.Instance.miniGameAMG);
        }

        public void StopUpdate()
        {
            stopUpdate = true;
        }

        #endregion

        /// <summary>
        /// The penalty is a share of the full duration, for example 30000 ms times 0.1 removes 3000
        /// ms, and it can end the game. In tutorial only the incorrect feedback plays.
        /// </summary>
        protected void LooseTime(float timeRatio)
        {
            OnGameIncorrect();
            if (IsInTutorial)
            {
                return;
            }

            UpdateTimeLeft((int)(gameDuration * timeRatio));
        }

        /// <summary>
        /// Pairs a level with the presets SelectPreset may draw from when that level is current.
        /// </summary>
        [Serializable]
        public class LevelPresets
        {
            [SerializeField, FormerlySerializedAs("balancing")]
            public Level level = null;
            [SerializeField]
            public MiniGamePreset[] presets = null;

            public LevelPresets(Level forLevel, MiniGamePreset[] sets)
            {
                level = forLevel;
                presets = sets;
            }
        }

        #region Utils

        protected Character Clone(Character character)
        {
            return CharacterCloner.Clone(character);
        }

        /// <summary>
        /// Optionally disables the mood expression and clears the face before starting anim on the
        /// clone and letting it animate inside minigames.
        /// </summary>
        protected Character Clone(Character character, ref TimedAnimation anim, bool cleanFacialExpression = false)
        {
            var res = this.Clone(character);
            if (cleanFacialExpression)
            {
                var expression = res.GetComponent<CustomerMoodExpression>();
                if (expression)
                {
                    expression.enabled = false;
                }

                res.ClearCurrentFacialExpression();
            }

            anim.StartPlayOn(res);
            res.AnimateInMinigames = true;
            return res;
        }

        /// <summary>
        /// Copies the given customer or, when it is null, spawns a new one. It then strips the
        /// shadow, resets the transform and sets the outline width to 0 on each material
        /// controller's renderer.
        /// </summary>
        protected Customer CloneCustomer(Customer customer, bool cleanFacialExpression = false)
        {
            var res = customer ? Instantiate(customer) : CustomerSpawner.Instance.InstantiateCustomer<Customer>();

            var shadow = res.transform.FindRecursive("CharacterShadow");
            if (shadow)
            {
                Destroy(shadow.gameObject);
            }

            res.transform.Reset();
            foreach (var rends in res.materialControlers)
            {
                rends.GetRenderer().material.SetFloat(outlineWidthHash, 0);
            }

            if (cleanFacialExpression)
            {
                res.Character.ClearCurrentFacialExpression();
                var expression = res.GetComponent<CustomerMoodExpression>();
                if (expression)
                {
                    expression.enabled = false;
                }
            }

            return res;
        }

        protected Customer CloneCustomer(Customer customer, ref TimedAnimation anim, bool cleanFacialExpression = false)
        {
            var res = CloneCustomer(customer, cleanFacialExpression);
            anim.StartPlayOn(res.Character);
            res.Character.AnimateInMinigames = true;
            return res;
        }

        protected void PutIn3DScene(Transform root, Component obj)
        {
            PutIn3DScene(root, obj.transform);
        }

        protected void PutIn3DScene(Transform root, GameObject obj)
        {
            PutIn3DScene(root, obj.transform);
        }

        /// <summary>
        /// Copies root's layer onto obj and its children that GetComponentsInChildren returns
        /// (inactive ones are skipped by default), then parents and resets obj.
        /// </summary>
        protected void PutIn3DScene(Transform root, Transform obj)
        {
            var layer = root.gameObject.layer;
            foreach (var trans in obj.GetComponentsInChildren<Transform>())
            {
                trans.gameObject.layer = layer;
            }
            obj.SetParent(root);
            obj.Reset();
        }
        #endregion
    }
}
