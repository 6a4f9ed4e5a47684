/*
 * A level without customers: no end-of-shift event, no result screen to wait for once its gameplay is over.
 */
using System;
using ALSATO.LevelScheduling;
using ELRENOR;

namespace ALSATO
{
    public abstract class CutsceneLevel : Level
    {
        public override WaitForEvent GetWaitForLevelEnd(EventHolder events) => null;

        public override GameEvent GetEndOfGamePlayEvent() => null;

        public override Type[] GetDefaultLevelSteps() => LevelStepsContainer.DefaultStepsForLevelWithoutCustomers;
    }
}
