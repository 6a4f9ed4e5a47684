/*
 * Waits a number of milliseconds of game time (scaled, like WaitForSeconds).
 */
using UnityEngine;

namespace ELRENOR
{
    public class WaitForMilliseconds : CustomYieldInstruction
    {
        readonly float end;

        public WaitForMilliseconds(int milliseconds)
        {
            end = Time.time + milliseconds / 1000f;
        }

        public override bool keepWaiting => Time.time < end;
    }
}
