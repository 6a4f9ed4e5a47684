/*
 * Builds the exit counter in Allocate, ahead of Run, so customers created or exiting before Run
 * are already counted. Run waits on the counter, and Dispose unregisters its listeners even if the
 * count never reached zero.
 */
using System.Collections;

namespace ALSATO.LevelScheduling
{
	public class WaitForAllCustomersExitLevelStep : LevelStepWithResources
	{
		private WaitForAllClientExited waitForAllClientExited;

		public override void Allocate(LevelScheduler scheduler, Level level)
		{
			waitForAllClientExited = new WaitForAllClientExited(scheduler);
		}

		public override IEnumerator Run(LevelScheduler scheduler, Level level)
		{
			yield return waitForAllClientExited;
		}

		public override void Dispose()
		{
			ELRENOR.GameEventSystem.UnregisterFromAllEvents(waitForAllClientExited);
		}

		public override bool IsGamePlay => true;
	}
}
