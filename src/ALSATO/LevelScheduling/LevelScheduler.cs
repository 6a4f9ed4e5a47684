/*
 * Plays the level of its scene (the one LevelsManifest.StartLevel asked for, else its own): raises levelLoaded,
 * builds the level's steps, raises levelReady and runs the steps in turn until one sets Abort. StartShift plays
 * the level's intro cinematic, then starts the level clock (LevelTime, ms), which runs during the shift except while
 * a minigame is open outside a challenge level. When the gameplay steps are over it ends the shift (the level's
 * end-of-gameplay event, then levelFinished), plays the outro, shows the result screen of a customer level and, once
 * the level's end is confirmed, calls the level's Finish.
 */
using System.Collections;
using ELRENOR;
using UnityEngine;
using UnityEngine.Playables;
using static ELRENOR.GameEventSystem;

namespace ALSATO.LevelScheduling
{
    public class LevelScheduler : Singleton<LevelScheduler>
    {
        [SerializeField] Level level;

        static float levelTime;
        LevelStep currentStep;
        bool shiftRunning, inMinigame, playingCinematic, gamePlayStarted;

        public static int LevelTime => (int)levelTime;

        // Level time gained by calling customers before their time.
        public static int TotalGainedTime { get; private set; }

        public Level CurrentLevel { get; private set; }

        public bool Abort { get; set; }

        public bool Stopped { get; private set; }

        // Seconds of level time this frame for a character: none once the level stopped, nor in a minigame for
        // characters that do not play in it.
        public static float FloatLevelDeltaTime(CharacterBehaviour character)
        {
            LevelScheduler scheduler = Instance;
            if (!scheduler || scheduler.Stopped)
            {
                return 0f;
            }
            if (scheduler.inMinigame && !(character && character.Character && character.Character.AnimateInMinigames))
            {
                return 0f;
            }
            return Time.deltaTime;
        }

        // Level-design switch: the preference "LDSkipShop" set to 1 plays the levels without their shop.
        public static bool LDSkipShop() => PlayerPrefs.GetInt("LDSkipShop", 0) != 0;

        public static void RestartLevel()
        {
            if (Exists())
            {
                LevelsManifest.StartLevel(Instance.CurrentLevel);
            }
        }

        public bool IsPlayingCinematic() => playingCinematic;

        public bool IsInMinigame() => inMinigame;

        public bool IsInGamePlay() => !Stopped && currentStep != null && currentStep.IsGamePlay;

        public float GetLevelProgressRatio() => DurationRatio(LevelTime);

        public float GainedTimeRatio() => DurationRatio(TotalGainedTime);

        float DurationRatio(int time)
        {
            int duration = CurrentLevel ? CurrentLevel.GetDuration() : 0;
            return duration > 0 ? Mathf.Clamp01(time / (float)duration) : 0f;
        }

        public IEnumerator StartShift(Level shiftLevel, EventHolder events)
        {
            yield return PlayCinematic((shiftLevel as CustomerLevel)?.intro, events.introStarted, events.introFinished);
            levelTime = 0;
            TotalGainedTime = 0;
            shiftRunning = true;
            events.startOfShift.Invoke(shiftLevel);
        }

        // Plays a cinematic of the level on the scene's director, between its started and finished events.
        static IEnumerator PlayCinematic(PlayableAsset cinematic, GameEvent started, GameEvent finished)
        {
            CineDirectorController director = CineDirectorController.Instance;
            if (!cinematic || !director)
            {
                yield break;
            }
            started.Invoke();
            yield return new WaitForPlayableEnd(director.Director, cinematic);
            finished.Invoke();
        }

        protected override void Awake()
        {
            base.Awake();
            levelTime = 0;
            TotalGainedTime = 0;
            // Set before the scene's other objects wake, as they read it in their Awake.
            CurrentLevel = LevelsManifest.LevelToStart ? LevelsManifest.LevelToStart : level;
            // The score system listens to the level's events from its creation on.
            _ = ScoreSystem.Instance;
            using (var events = Context(this))
            {
                // The clock of a challenge level runs through its mini-games.
                events.aboutToOpenMinigame.AddListener(game => inMinigame = !CurrentLevel || !CurrentLevel.IsChallenge);
                events.miniGameClosed.AddListener(game => inMinigame = false);
                events.introStarted.AddListener(() => playingCinematic = true);
                events.outroStarted.AddListener(() => playingCinematic = true);
                events.tellStoryStarted.AddListener(() => playingCinematic = true);
                events.introFinished.AddListener(() => playingCinematic = false);
                events.outroFinished.AddListener(() => playingCinematic = false);
                events.tellStoryFinished.AddListener(() => playingCinematic = false);
                events.cinematicSkipped.AddListener(() => playingCinematic = false);
                events.nextClientCalled.AddListener(OnNextClientCalled);
            }
        }

        void Start()
        {
            StartCoroutine(PlayLevel());
        }

        void Update()
        {
            if (shiftRunning && !inMinigame)
            {
                levelTime += Time.deltaTime * 1000f;
            }
        }

        void OnDestroy()
        {
            UnregisterFromAllEvents(this);
        }

        IEnumerator PlayLevel()
        {
            if (!CurrentLevel)
            {
                Debug.LogError("LevelScheduler: no level to play");
                yield break;
            }
            if (CurrentLevel.location) Shop.LoadAndApplyLocationPurchases(CurrentLevel.location.name);
            Events.levelLoaded.Invoke(CurrentLevel);
            Events.numberOfObjectivesSet.Invoke();
            using (var steps = LevelStepsContainer.CreateStepInstances(this, CurrentLevel))
            {
                Events.levelReady.Invoke(CurrentLevel);
                for (int i = 0; i < steps.InstanceCount && !Abort; ++i)
                {
                    currentStep = steps[i];
                    if (gamePlayStarted && !currentStep.IsGamePlay && !Stopped)
                    {
                        EndGamePlay();
                    }
                    gamePlayStarted |= currentStep.IsGamePlay;
                    yield return currentStep.Run(this, CurrentLevel);
                }
                if (!Stopped && !Abort)
                {
                    EndGamePlay();
                }
                Stopped = true;
                shiftRunning = false;
            }
        }

        void EndGamePlay()
        {
            shiftRunning = false;
            Stopped = true;
            CurrentLevel.GetEndOfGamePlayEvent()?.Invoke();
            Events.levelFinished.Invoke();
            StartCoroutine(FinishLevel(CurrentLevel));
        }

        IEnumerator FinishLevel(Level finished)
        {
            yield return PlayCinematic((finished as CustomerLevel)?.outro, Events.outroStarted, Events.outroFinished);
            using (var waitForEnd = finished.GetWaitForLevelEnd(Events))
            {
                if (finished is CustomerLevel)
                {
                    ShowResultScreen(finished);
                }
                if (waitForEnd != null)
                {
                    yield return waitForEnd;
                }
            }
            finished.Finish();
        }

        static void ShowResultScreen(Level finished)
        {
            PopupList popups = PopupManager.popupList;
            ResultScreenPopup prefab = finished.IsChallenge ? popups.endOfChallengePopup
                : popups.endOfShiftPopup ? popups.endOfShiftPopup : (ResultScreenPopup)popups.endOfCustomerLevelPopup;
            Events.onResultScreen.Invoke(finished);
            if (prefab)
            {
                PopupManager.PopWindow(prefab).Initialize();
            }
        }

        // Where the game's parameters name no customer caller, calling a customer brings the next scheduled one to
        // now: the time until it is gained.
        void OnNextClientCalled()
        {
            if (!(CurrentLevel is CustomerLevel customerLevel) || customerLevel.CustomerOrderList == null
                || ScriptableObjectSingleton<GameParameters>.Instance.customerCaller != GameParameters.eCustomerCaller.none)
            {
                return;
            }
            int now = LevelTime + TotalGainedTime;
            foreach (CustomerParameters customer in customerLevel.CustomerOrderList)
            {
                if (customer.GetTime() > now)
                {
                    int gained = customer.GetTime() - now;
                    TotalGainedTime += gained;
                    Events.nextClientTimeAdvanced.Invoke(gained);
                    return;
                }
            }
        }
    }
}
