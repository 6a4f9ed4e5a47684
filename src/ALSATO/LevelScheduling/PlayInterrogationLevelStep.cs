/*
 * Starts the interrogation and waits for its end node, then asks for it to close. The wait is
 * created before the start request is raised. The final yield gives one more frame before the wait
 * is disposed.
 */
using ELRENOR;
using System.Collections;
using static ELRENOR.GameEventSystem;

namespace ALSATO.LevelScheduling
{
    public class PlayInterrogationLevelStep : LevelStep
    {
        public override bool IsGamePlay => true;

        public override IEnumerator Run(LevelScheduler scheduler, Level level)
        {
            using (var waitEndNode = new WaitForEvent(Events.onInterrogationEndNode, this))
            {
                Events.startInterrogationRequested.Invoke();

                yield return waitEndNode;

                Events.closeInterrogationRequested.Invoke();

                yield return null;
            }
        }
    }

}
