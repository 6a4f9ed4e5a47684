/*
 * Waits until LevelTime (ms) reaches a target; subclasses may read another clock.
 */
using UnityEngine;

namespace ALSATO.LevelScheduling
{
    public class WaitForLevelTime : CustomYieldInstruction
    {
        int target;

        public WaitForLevelTime(int levelTime)
        {
            target = levelTime;
        }

        public void Set(int levelTime) => target = levelTime;

        public virtual int LevelTime => LevelScheduler.LevelTime;

        public override bool keepWaiting => LevelTime < target;
    }
}
