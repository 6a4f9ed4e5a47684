/*
 * Base of the challenge objectives. At the start of the shift the challenge initializes and runs its Play coroutine;
 * isRunning stays true until the level finishes. Play ends with SendFinishedEvent, which raises challengeFinished and
 * ends the objective with success.
 */
using System.Collections;
using ELRENOR;

namespace ALSATO.Challenges
{
    public abstract class ChallengeBase : BaseObjective
    {
        protected bool isRunning;

        public override int MaxCount => 1;

        protected abstract IEnumerator Play(Level level);

        protected override void OnEnable()
        {
            base.OnEnable();
            objectivePosition = vfxPoint.WorldPosition;
            GameEventSystem.Events.startOfShift.AddListener(StartObjective, this);
        }

        public override void StartObjective(Level level)
        {
            Initialize();
            isRunning = true;
            GameEventSystem.Events.levelFinished.AddListener(OnLevelFinished, this);
            StartCoroutine(Play(level));
        }

        private void OnLevelFinished()
        {
            isRunning = false;
        }

        protected void SendFinishedEvent()
        {
            isRunning = false;
            GameEventSystem.Events.levelFinished.RemoveListener(OnLevelFinished, this);
            GameEventSystem.Events.challengeFinished.Invoke();
            if (!IsFinished)
            {
                End(true);
            }
        }
    }
}
