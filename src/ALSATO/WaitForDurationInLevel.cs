/*
 * Waits a duration (ms) of level time, counted from its creation or its last Set. CancelWait ends the wait.
 */
using ALSATO.LevelScheduling;
using UnityEngine;

namespace ALSATO
{
    public class WaitForDurationInLevel : CustomYieldInstruction
    {
        int end;
        bool cancelled;

        public WaitForDurationInLevel(int duration)
        {
            Set(duration);
        }

        public void Set(int duration)
        {
            end = LevelScheduler.LevelTime + duration;
            cancelled = false;
        }

        public void CancelWait() => cancelled = true;

        public override bool keepWaiting => !cancelled && LevelScheduler.LevelTime < end;
    }
}
