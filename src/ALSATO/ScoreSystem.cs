/*
 * Keeps the player's score for the current level and turns game events into points. Init
 * subscribes handlers to the shared event holder. Most handlers pass an amount to IncreaseScore,
 * which drops values below 1, adds the rest and raises scoreChanged with the new total.
 * Reinitialize runs on levelLoaded and resets the score, the mouse flag and one completion flag
 * per objective; OnEndOfShift may then lower the score to a star threshold using those flags. Star
 * counts come from the current CustomerLevel's thresholds, and static members save each level's
 * result under a location-and-level key and rebuild the profile's total star count.
 */
using System.Collections;
using DG.Tweening;
using ALSATO.Bonus;
using ALSATO.LevelScheduling;
using ELRENOR;
using ELRENOR.Core;
using ELRENOR.Utils;
using PathologicalGames;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

namespace ALSATO
{
    public class ScoreSystem : AutoSingleton<ScoreSystem>
    {
        #region fields

        /// <summary>
        /// Point amounts copied from GameParameters in Reinitialize, so they stay fixed for the
        /// rest of a level.
        /// </summary>
        protected int quickAssignPoints;
        protected int heartPoints;
        /// <summary>
        /// Within this class it changes only through IncreaseScore, DecreaseScore, OnEndOfShift and
        /// Reinitialize, and only IncreaseScore raises scoreChanged.
        /// </summary>
        protected int currentScore = 0;
        protected bool hasFoundMouse = false;
        /// <summary>
        /// One flag per objective, sized in Reinitialize to at least one slot. OnObjectiveEnded
        /// sets the first false slot, so flags fill from index 0 by the count of successful
        /// objectives, not by which objective finished.
        /// </summary>
        public bool[] hasCompletedObjective;
        /// <summary>
        /// Raised by SaveLevelResult to the highest level number saved so far. Being static it is
        /// shared, and Reinitialize does not reset it.
        /// </summary>
        public static int levelProgress;

        #endregion

        #region initialization

        public override IEnumerator Init()
        {
            // Listeners are added while a context for this instance is open, and OnDestroy calls
            // UnregisterFromAllEvents(this) for the same instance.
            using (GameEventSystem.Context(this))
            {
                EventHolder events = GameEventSystem.Events;
                events.quickAssignHeartReachedScore.AddListener(OnQuickAssignStarReachedScore);
                events.checkoutHeartReachedScore.AddListener(OnCheckoutStarReachedScore);
                events.checkoutComboEvent.AddListener(OnCheckoutCombo);
                events.stationaryCheckoutComboEvent.AddListener(OnStationaryCheckoutCombo);
                events.productServed.AddListener(OnProductServed);
                events.mouseFound.AddListener(OnGameMouseFound);
                events.moleFound.AddListener(OnMoleFound);
                events.levelLoaded.AddListener(OnLevelLoaded);
                events.objectiveEnded.AddListener(OnObjectiveEnded);
                events.objectiveProgress.AddListener(OnObjectiveProgress);
                events.miniGameFinished.AddListener(OnMinigameFinished);
                events.customerSwap.AddListener(OnCustomerSwap);
                events.giveTimeBonus.AddListener(OnGiveTimeBonus);
                events.endOfShift.AddListener(OnEndOfShift);
                events.onReward.AddListener(OnReward);
            }

            return base.Init();
        }

        void OnReward(GenericReward reward)
        {
            // Only Score rewards add points; every other reward type is ignored here.
            if (reward.type == RewardType.Score)
            {
                IncreaseScore(reward.value);
            }
        }

        /// <summary>
        /// Caps the score at the first star threshold whose objective flag is still false, walking
        /// star indices in step with flag indices. With thresholds 1000, 2000 and 3000, flags
        /// [true, false, false] and a score of 2500, index 0 is passed because its flag is set,
        /// index 1 matches, and the score becomes 2000. A score below every unmet threshold is left
        /// alone, and the change raises no scoreChanged.
        /// </summary>
        private void OnEndOfShift()
        {
            // A single flag covers levels with zero or one objective, and for those the score is
            // never capped.
            if (hasCompletedObjective.Length <= 1)
            {
                return;
            }
           
            // More than one flag arises only when Reinitialize received a CustomerLevel with two
            // or more objectives. Each flag index is also used as a star index in GetStarsScore.
            CustomerLevel customerLevel = Singleton<LevelScheduler>.Instance.CurrentLevel as CustomerLevel;
            for (int i = 0; i <  hasCompletedObjective.Length; i++)
            {
                if (currentScore >= customerLevel.GetStarsScore(i) && ! hasCompletedObjective[i])
                {
                    currentScore = customerLevel.GetStarsScore(i);
                    break;
                }
            }
        }

        void OnGiveTimeBonus(TimeBonus timeBonus)
        {
            IncreaseScore(timeBonus.pointsPerMessage);
        }

        private void OnCustomerSwap(Customer customer)
        {
            IncreaseScore(ScriptableObjectSingleton<GameParameters>.Instance.swapCustomersPoints);
        }

        void OnMinigameFinished(MiniGame minigame)
        {
            if (minigame.ChallengeScore > 0)
            {
                // Non-positive challenge scores give nothing. The scaled value is truncated by the
                // int cast, so 55 with a factor of 1.5 gives 82.
                IncreaseScore((int) (minigame.ChallengeScore * ScriptableObjectSingleton<GameParameters>.Instance.challengeScoreFactor));
            }
        }

        void OnDestroy()
        {
            GameEventSystem.UnregisterFromAllEvents(this);
        }

        void OnLevelLoaded(Level level)
        {
            // Every level load clears the score, the flags and the mouse state through
            // Reinitialize.
            Reinitialize(level);
        }

        void OnObjectiveProgress(BaseObjective objective)
        {
            if (objective.scoreForProgress > 0)
            {
                IncreaseScore(objective.scoreForProgress);
            }
        }

        void OnObjectiveEnded(BaseObjective objective)
        {
            if (objective.IsSuccessfull)
            {
                if (objective.scoreForObjective > 0)
                {
                    // Objectives marked as part of a composite add no points here, but the
                    // completion flag below is still set for them.
                    if (!objective.isPartOfComposite)
                        IncreaseScore(objective.scoreForObjective);
                }

                // Marks the first unset slot; when every slot is already set, the success leaves
                // no trace.
                for (int i = 0; i < hasCompletedObjective.Length; i++)
                {
                    if (!hasCompletedObjective[i])
                    {
                        hasCompletedObjective[i] = true;
                        break;
                    }
                }
            }
        }

        void OnGameMouseFound(FindTheMouseGame mouseGame)
        {
            hasFoundMouse = true;
        }

        void OnMoleFound(Transform mole)
        {
        }

        #endregion

        #region Cheats

        [CheatFunction(CheatCategory.InGame, false)]
        static void IncreaseScoreBy100()
        {
            AutoSingleton<ScoreSystem>.Instance.IncreaseScore(100);
        }

        /// <summary>
        /// This increases the score until the next star appear
        /// </summary>
        [CheatFunction(CheatCategory.InGame, false)]
        static void IncreaseScoreToNextStar()
        {
            var scheduler = Singleton<ALSATO.LevelScheduling.LevelScheduler>.Instance;
            if (!scheduler) return;
            var level = scheduler.CurrentLevel as CustomerLevel;
            if (!level) return;
            int numberOfStars = level.GetStarsCount();
            int score = AutoSingleton<ScoreSystem>.Instance.currentScore;
            // Finds the first threshold above the score and adds enough to land one point past it:
            // a score of 450 with a next threshold of 600 adds 151 and ends at 601. Nothing
            // happens without a scheduler or a CustomerLevel, or when the score is at or above
            // every threshold.
            for (int i = 0; i < numberOfStars; ++i)
            {
                int starScore = level.GetStarsScore(i);
                if (score < starScore)
                {
                    AutoSingleton<ScoreSystem>.Instance.IncreaseScore((starScore - score) + 1);
                    break;
                }
            }
        }

        /// <summary>
        /// This function is automatically called by the debug commands
        /// </summary>
        /// <param name="scoreIncrease"></param>
        [CheatFunction(CheatCategory.InGame, true)]
        static void IncreaseScoreBy(int scoreIncrease)
        {
            AutoSingleton<ScoreSystem>.Instance.IncreaseScore(scoreIncrease);
        }

        #endregion

        /// <summary>
        /// This functions reset the score system.
        /// </summary>
        /// <param name="level">The current level</param>
        public void Reinitialize(Level level)
        {
            CustomerLevel customerLevel = level as CustomerLevel;
            int numberOfObjective = customerLevel ? customerLevel.numberOfObjectives : 0;
            // Non-customer levels give zero objectives, yet the array still gets one slot so
            // HasCompletedObjective can always read index 0.
            hasCompletedObjective = new bool[numberOfObjective >= 1 ? numberOfObjective : 1];
            quickAssignPoints = ScriptableObjectSingleton<GameParameters>.Instance.quickAssignPoints;
            heartPoints = ScriptableObjectSingleton<GameParameters>.Instance.heartPoints;
            hasFoundMouse = false;
            // The reset to zero raises no scoreChanged.
            currentScore = 0;
        }

        #region Obtaining Information

        public bool HasFoundMouse
        {
            get { return hasFoundMouse; }
        }

        public bool HasCompletedObjective
        {
            // True once any objective has succeeded, since flags fill from index 0.
            get { return hasCompletedObjective[0]; }
        }

        #endregion


        /// <summary>
        /// Increases the player's score if they quick assigned a customer with 3 hearts reached.
        /// </summary>
        void OnQuickAssignStarReachedScore()
        {
            IncreaseScore(quickAssignPoints);
        }

        /// <summary>
        /// Increases the player's score if they checked out a customer with 3 hearts reached
        /// </summary>
        void OnCheckoutStarReachedScore()
        {
            IncreaseScore(heartPoints);
        }


        /// <summary>
        /// Handle every checkout that happened in a combo with its respectable points
        /// </summary>
        /// <param name="comboValue">How many combo the player is having</param>
        protected void OnCheckoutCombo(int comboValue)
        {
            IncreaseScore(ScriptableObjectSingleton<GameParameters>.Instance.ScoreForCheckoutCombo(comboValue));
        }

        /// <summary>
        /// Handle the Action sent on combo streak for stationary checkout
        /// </summary>
        /// <param name="checkoutData"></param>
        protected void OnStationaryCheckoutCombo(StationaryCheckoutData checkoutData)
        {
            // Two separate additions, each raising its own scoreChanged. A part below 1 is dropped
            // by IncreaseScore, so a streak worth nothing adds no event.
            IncreaseScore(ScriptableObjectSingleton<GameParameters>.Instance.ScoreForCheckoutCombo(checkoutData.checkoutStreak));
            IncreaseScore(ScriptableObjectSingleton<GameParameters>.Instance.ScoreForGoldenStationaryCheckoutCombo(checkoutData.goldenCheckoutStreak));
        }

        /// <summary>
        /// Handle the score earned for the first time a customer presses a button to start being served
        /// We need the customer and the serviceChainCombo
        /// </summary>
        /// <param name="comboValue"></param>
        protected void OnProductServed(IntAndCustomer comboValue)
        {
            // A chain value below 2 earns nothing, so points start from the second product in a
            // chain.
            if (comboValue.serviceChainCombo < 2)
            {
                return;
            }

            IncreaseScore(ScriptableObjectSingleton<GameParameters>.Instance.ScoreForServiceChainCombo(comboValue.serviceChainCombo));
        }

        /// <summary>
        /// This function increase the score and invokes the scoreChanged event.
        /// </summary>
        /// <param name="value">The amount that has to be increased.</param>
        public void IncreaseScore(int value)
        {
            // Values below 1 are ignored, so this can never lower the score; DecreaseScore does
            // that.
            if (value < 1) return;
            currentScore += value;
            GameEventSystem.Events.scoreChanged.Invoke(currentScore);
        }

        /// <summary>
        /// This function decrease the score
        /// </summary>
        /// <param name="value">The amout that has to be decreased.</param>
        public void DecreaseScore(int value)
        {
            // No lower bound is applied, and scoreChanged is not raised.
            currentScore -= value;
        }

        /// <summary>
        /// This function returns the current score
        /// </summary>
        /// <returns>The current player's score</returns>
        public int GetScore()
        {
            return currentScore;
        }

       

        /// <summary>
        /// Returns the number of star reached in the current level
        /// </summary>
        /// <returns></returns>
        public int GetStarsReached()
        {
            // Tutorials and other non-customer levels have no thresholds, so they report zero
            // stars.
            CustomerLevel customerLevel = Singleton<LevelScheduler>.Instance.CurrentLevel as CustomerLevel;
            if (!customerLevel) // Can happen in tutorials
            {
                return 0;
            }

            int numberOfStars = customerLevel.GetStarsCount();
            // Returns the index of the first threshold the score has not reached, which equals the
            // stars earned when thresholds rise with the index. With thresholds 1000, 2000 and
            // 3000, a score of 2000 gives 2 because reaching a threshold exactly counts, and 3500
            // gives 3.
            for (int i = 0; i < numberOfStars; ++i)
            {
                if (currentScore < customerLevel.GetStarsScore(i))
                {
                    return i;
                }
            }

            return numberOfStars;
        }

        #region PlayerData

        /// <summary>
        /// Serializable record stored whole under each level's key through PlayerData.SaveObject.
        /// </summary>
        [System.Serializable]
        public class LevelResult
        {
            public int bestScore = 0;
            public int starsReached = 0;
            public int starsPreviouslyReached = 0;
            public bool mouseFound = false;
            public bool mouseDisplayedOnMap = false;
            public bool objectiveCompleted = false;
            public bool objectiveDisplayedOnMap = false;
            public bool finished = false;
            public bool reallyFinished;
            public bool unlockDisplay = false;
        }

        public static bool HasLevelResult(Level level)
        {
            // A null level, or one with no location, yields false before any key is built.
            if (!level || !level.location) return false;
            string key = KeyForLocationAndLevel(level.location, level);
            return PlayerData.HasKey(key);
        }

        public static LevelResult GetLevelResult(Level level)
        {
            return GetLevelResultForKey(KeyForLocationAndLevel(level.location, level));
        }

        public static void ClearLevelData(Level level)
        {
            string key = KeyForLocationAndLevel(level.location, level);
            PlayerData.Delete(key);
        }

        public static string KeyForLocationAndLevel(Location location, Level level)
        {
            // Location "A" and level "B" give the key "A_B_result".
            return location.name + "_" + level.name + "_" + "result";
        }

        static LevelResult GetLevelResultForKey(string key)
        {
            // Null is passed as the fallback, so a level with nothing saved returns null, which
            // RecalculateTotalStars checks for.
            return (LevelResult) PlayerData.LoadObject(key, null);
        }

        /// <summary>
        /// Throws when the level has no location. Otherwise it records progress, writes the result,
        /// recomputes the total, and for results with at least one star assigns this level's number
        /// to MaxLevelFinished.
        /// </summary>
        public static void SaveLevelResult(Level level, LevelResult result)
        {
            Location location = level.location;
            if (!location)
                throw new System.Exception("level " + level.name + " is in no location !");
            if (level.levelNumber > levelProgress)
                levelProgress = level.levelNumber;
            SaveLevelResult(KeyForLocationAndLevel(location, level), result);
            RecalculateTotalStars();
            if (result.starsReached > 0)
                ALSATOPlayerData.MaxLevelFinished = level.levelNumber;
        }

        static void SaveLevelResult(string key, LevelResult result)
        {
            PlayerData.SaveObject(key, result);
        }

        /// <summary>
        /// Profile-stored star total, read as 0 when absent.
        /// </summary>
        static readonly PlayerData.ProfileInt _totalStars = new PlayerData.ProfileInt("TotalStars", 0);

        public static int TotalStars
        {
            get { return _totalStars.Value; }
            private set
            {
                // An equal value skips both the write and totalStarsCountChanged.
                if (_totalStars.Value == value) return;
                _totalStars.Value = value;
                GameEventSystem.Events.totalStarsCountChanged.Invoke(value);
            }
        }

        /// <summary>
        /// Rebuilds the total from every saved level result across all locations listed in
        /// LevelsManifest; each level's ChangeResult adds into the two counters passed by ref. Only
        /// the star count is stored, and the diamond count is discarded.
        /// </summary>
        public static void RecalculateTotalStars()
        {
            int totalStars = 0;
            int totalDiamonds = 0;

            var locations = ScriptableObjectSingleton<LevelsManifest>.Instance.GetLocations(null);

            foreach (var location in locations)
            {
                for (int l = 0; l < location.levelsInLocation.Length; ++l)
                {
                    Level level = location.levelsInLocation[l];

                    LevelResult result = GetLevelResult(level);
                    if (result != null)
                    {
                        level.ChangeResult(result, ref totalStars, ref totalDiamonds);
                    }
                }
            }

            TotalStars = totalStars;
        }

        [CheatFunction(CheatCategory.Data, true)]
        static void SetTotalStars(int total)
        {
            // Goes through the TotalStars setter, so the event fires on a change; the next
            // RecalculateTotalStars overwrites the value.
            TotalStars = total;
        }

        #endregion
        #region Utils

        public static string ScoreToString(int score)
        {
            // Values up to 999, negatives included, print plainly because the "0,000" pattern pads
            // to four digits and would turn 42 into "0,042". Larger values get a group separator,
            // so 12345 becomes "12,345" in a culture whose separator is a comma.
            if (score <= 999)
            {
                return score.ToString();
            }
            else
            {
                return score.ToString("0,000");
            }
        }
        #endregion
    }
}
