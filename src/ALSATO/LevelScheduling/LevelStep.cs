/*
 * One step of a level, built by LevelStepsContainer from its type (public parameterless constructor) and run in turn
 * by the LevelScheduler. IsGamePlay tells whether the player plays the shift during the step.
 */
using System.Collections;

namespace ALSATO.LevelScheduling
{
    public abstract class LevelStep
    {
        public abstract IEnumerator Run(LevelScheduler scheduler, Level level);

        public abstract bool IsGamePlay { get; }
    }
}
