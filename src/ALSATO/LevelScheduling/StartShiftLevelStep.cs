/*
 * Delegates to the scheduler's StartShift for this level, passing the global event hub, and waits
 * for it to complete.
 */
using System.Collections;

namespace ALSATO.LevelScheduling
{
	public class StartShiftLevelStep : LevelStep
	{
		public override IEnumerator Run(LevelScheduler scheduler, Level level)
		{
			yield return scheduler.StartShift(level, ELRENOR.GameEventSystem.Events);
		}

		public override bool IsGamePlay => false;
	}
}
