/*
 * Waits until the level time (ms) reaches a target that may be moved while waiting: Set gives a new target (and
 * returns the instruction, to be yielded), Translate brings it closer by the time gained.
 */
using ALSATO.LevelScheduling;
using UnityEngine;

namespace ALSATO
{
    public class WaitForFlexibleLevelTime : CustomYieldInstruction
    {
        int target;

        public WaitForFlexibleLevelTime(int levelTime)
        {
            target = levelTime;
        }

        public WaitForFlexibleLevelTime Set(int levelTime)
        {
            target = levelTime;
            return this;
        }

        public void Translate(int timeGained) => target -= timeGained;

        public override bool keepWaiting => LevelScheduler.LevelTime < target;
    }
}
