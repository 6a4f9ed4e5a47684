/*
 * Asks for the loading screen to close and keeps the level sequence suspended until
 * loadingScreenClosed fires. Disposing the wait ends its subscription.
 */
using ELRENOR;
using System.Collections;
using static ELRENOR.GameEventSystem;

namespace ALSATO.LevelScheduling
{
    public class CloseLoadingScreenLevelStep : LevelStep
    {
        public override bool IsGamePlay => false;

        public override IEnumerator Run(LevelScheduler scheduler, Level level)
        {
            var events = Events;

            events.requestCloseLoadingScreen.Invoke();

            using (var waitLoadingClosed = new WaitForEvent(events.loadingScreenClosed, this))
            {
                yield return waitLoadingClosed;
            }
        }
    }

}
