/*
 * Points at the objective button of the mission in progress once a delay has passed since the
 * mission started. Its priority of 110 beats the restock hint's 100 and the product hint's 80.
 * Clicking that objective hides the hint and forgets the mission; finishing the mission or
 * disabling the hint forgets it too.
 */
using ELRENOR;
using UnityEngine;

namespace ALSATO
{
    public class MissionHint : GameHint
    {
        private float showTime;
        private BaseObjective currentMission;

        public override int Priority => 110;
        /// <summary>
        /// Not assigned here, so it stays 0 and the level-time check needs only a level time of 0
        /// or more; the real delay is enforced through showTime.
        /// </summary>
        protected override int showHintAtLevelTime { get; }

        protected override void Init(EventHolder events)
        {
            events.missionStarted.AddListener(callback: MissionStarted);
            events.missionFinished.AddListener(callback: MissionFinished);
            events.objectiveClicked.AddListener(callback: MissionClicked);
        }

        private void MissionClicked(BaseObjective objective)
        {
            if (objective == currentMission)
            {
                HintManager.Instance.RequestHideHint(gameHint: this);
                currentMission = null;
            }
        }

        private void MissionFinished(BaseObjective objective)
        {
            currentMission = null;
        }

        private void MissionStarted(BaseObjective objective)
        {
            currentMission = objective;
            // The delay parameter is divided by 1000 before being added to Time.time, which counts
            // seconds, so a value of 3000 shows the hint 3 seconds after the mission starts.
            showTime = Time.time + ScriptableObjectSingleton<GameParameters>.Instance.clickOnMissionObjectiveHintAppearanceDelay / 1000f;
        }

        public override bool WantToShowHint()
        {
            return currentMission && Time.time > showTime;
        }

        public override GameButton GetGameButtonHint()
        {
            return currentMission;
        }

        public override string GetStatusString()
        {
            return "Current: " + currentMission?.name;
        }

        public override void OnDisable()
        {
            currentMission = null;
            base.OnDisable();
        }
    }
}
