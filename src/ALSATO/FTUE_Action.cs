/*
 * One step of a first-time-user tip: an asset whose Execute runs as a coroutine for the tip that
 * plays it, and ends when the step is done.
 */
using System.Collections;
using UnityEngine;

namespace ALSATO
{
    public abstract class FTUE_Action : ScriptableObject
    {
        public abstract IEnumerator Execute(FTUETip ftueTip);
    }
}
