/*
 * A mini game asset that opens its MiniGameWindow as a popup and keeps per-run state: whether the
 * run is a challenge, a challenge score and a final score. Run is the normal entry point: it
 * raises aboutToOpenMinigame, resets the challenge state, pops the window and initialises it with
 * the customer and optional preset. A tutorial flag lives in player profile storage under a key
 * built from the object's name and is created on first access. Cheat functions launch a game with
 * no customer, open one with a luggage injected by reflection, or reset the tutorial flag.
 */
using System.Reflection;
using DG.Tweening;
using ELRENOR;
using UnityEngine;
using ELRENOR.Core;

namespace ALSATO
{
    using ALSATO.MiniGames;
    using static ELRENOR.PlayerData;

    public class MiniGame : ResultGame
    {
        [SerializeField] MiniGameWindow window;
        /// <summary>
        /// Created lazily by LoadTutorialBoolean, so it is null until Tutorial is first read or
        /// written.
        /// </summary>
        ProfileBool _tutorial;
        
        public override int GetMaxMoodGain()
        {
            return ScriptableObjectSingleton<GameParameters>.Instance.maxMoodGainForMiniGame;
        }

        public bool isChallenge { get; private set; } = false;

        /// <summary>
        /// The key depends on the asset name, so renaming the asset starts a fresh tutorial flag.
        /// </summary>
        string TutorialKey => "TUTORIAL_" + name;
        public bool Tutorial 
        { 
            get
            {
                LoadTutorialBoolean();
                return _tutorial.Value;
            }
            set 
            { 
                LoadTutorialBoolean();
                _tutorial.Value = value; 
            } 
        }

        public void LoadTutorialBoolean()
        {
            // Creates the profile flag only once and defaults it to true, so a mini game shows its
            // tutorial until something sets the flag to false.
            _tutorial = _tutorial ?? new ProfileBool(TutorialKey, true);
        }

        public int FinalScore { get; set; } = 0;

        public MiniGameWindow GetWindow()
        {
            return window;
        }

        [CheatFunction(CheatCategory.InGame, true)]
        public static void CheatLaunchMiniGame(MiniGameLaunchParams gameToStart)
        {
            // Refuses to start while any MiniGameWindow in the scene is active, logging which game
            // owns it.
            var current = FindObjectsOfType<MiniGameWindow>();
            foreach (var w in current)
            {
                if (w.gameObject.activeInHierarchy)
                {
                    Debug.LogError("Can't start "+ gameToStart.minigame.name + ", " + w.GetOwner().name + " is already running");
                    return;
                }
            }
            // Runs with no customer and not as a challenge, using the chosen preset.
            gameToStart.minigame.Run(null, false, gameToStart.preset);
        }



        [CheatFunction(CheatCategory.InGame, true)]
        public static void CheatLaunchMinigameWithParams(MiniGameLaunchParams gameToStart)
        {
            var current = FindObjectsOfType<MiniGameWindow>();
            foreach (var w in current)
            {
                if (w.gameObject.activeInHierarchy)
                {
                    Debug.LogError("Can't start " + gameToStart.minigame.name + ", " + w.GetOwner().name + " is already running");
                    return;
                }
            }
            gameToStart.minigame.Run(null, false, gameToStart.preset);
        }


        [CheatFunction(CheatCategory.Data, true)]
        public static void ResetMinigameTutorial(MiniGame game)
        {
            if (game)
            {
                game.LoadTutorialBoolean();
                game.Tutorial = true;
            }
        }



        /// <summary>
        /// Opens the window directly instead of going through Run, so isChallenge is set here and
        /// ChallengeScore is left unchanged.
        /// </summary>
        [CheatFunction(CheatCategory.InGame, true)]
        static void LuggageMinigame(MiniGame gameToStart, Luggage luggage)
        {
            GameEventSystem.Events.aboutToOpenMinigame.Invoke(gameToStart);

            var window = PopupManager.PopWindow<MiniGameWindow>(gameToStart.window);
            // The luggage is written into a private instance field named cheatLuggage on the
            // concrete window type; windows without that field are destroyed right after being
            // popped.
            var field = window.GetType().GetField("cheatLuggage", BindingFlags.NonPublic | BindingFlags.Instance);
            if (field == null)
            {
                Destroy(window.gameObject);
                CheatMessages.Display("Game " + gameToStart.name + " has no cheat luggage");
            }
            else
            {
                field.SetValue(window, luggage);
                gameToStart.isChallenge = false;
                // Exceptions from initialisation are logged, so a failing cheat launch does not
                // propagate the error to the caller.
                try
                {
                    window.InitMiniGameWindow(gameToStart, null, null);
                    GameEventSystem.Events.miniGameStarted.Invoke(gameToStart);
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                }

            }
        }

        /// <summary>
        /// Order matters: the about-to-open event fires first, then the challenge flag and score
        /// are reset before the window is initialised, so the window sees the new run's state.
        /// </summary>
        public MiniGameWindow Run(Customer customer, bool isChallenge, MiniGamePreset preset = null)
        {
            GameEventSystem.Events.aboutToOpenMinigame.Invoke(this);
			this.isChallenge = isChallenge;
            ChallengeScore = 0;
            var window = PopupManager.PopWindow<MiniGameWindow>(this.window);
            window.InitMiniGameWindow(this, customer, preset);
            return window;
        }

        private int challengeScore = 0;
        public int ChallengeScore { get => challengeScore; set => challengeScore = value; }
    }
}
