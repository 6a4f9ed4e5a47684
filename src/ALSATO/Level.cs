/*
 * A level of a location, played by the LevelScheduler as a sequence of steps. The defaults are those of a level with
 * customers: its gameplay ends with endOfShift, and it ends when the result screen is left, back to the world map.
 */
using System;
using ALSATO.LevelScheduling;
using ELRENOR;
using UnityEngine;

namespace ALSATO
{
    public abstract class Level : ScriptableObject
    {
        public int levelNumber;
        public Location location;
        public bool forbidPause;
        [SerializeField] bool hideScoreBar;
        [SerializeField] string description;

        public bool HideScoreBar => hideScoreBar;

        public virtual bool IsChallenge => false;

        public virtual bool IsFreeToPlay => levelNumber <= IAPManager.NumberOfFreeLevels;

        // Localization key of the level's description.
        public virtual string Description => description;

        // The shift's duration in ms of level time.
        public virtual int GetDuration() => 0;

        // Adds the level's saved result to the totals: its stars, and a diamond for its objective.
        public virtual void ChangeResult(ScoreSystem.LevelResult result, ref int totalStars, ref int totalDiamond)
        {
            totalStars += result.starsReached;
            if (result.objectiveCompleted)
            {
                totalDiamond++;
            }
        }

        public virtual void Finish()
        {
            LevelsManifest.LoadWorldMap();
        }

        public virtual WaitForEvent GetWaitForLevelEnd(EventHolder events) => new WaitForEvent(events.resultScreenContinuePressed, this);

        public virtual Level NewLevel() => Instantiate(this);

        public virtual void OnEditorLevelLoaded()
        {
        }

        public virtual GameEvent GetEndOfGamePlayEvent() => GameEventSystem.Events.endOfShift;

        public virtual Type[] GetDefaultLevelSteps() => LevelStepsContainer.DefaultStepsForLevelWithCustomers;
    }
}
