/*
 * Waits on level time for the current customer level's duration; on any other level type, the
 * duration is 0.
 */
using System.Collections;

namespace ALSATO.LevelScheduling
{
	public class WaitForTimeLevelStep : LevelStep
	{
		public override IEnumerator Run(LevelScheduler scheduler, Level level)
		{
			var customerLevel = scheduler.CurrentLevel as CustomerLevel;
			yield return new WaitForLevelTime(customerLevel ? customerLevel.GetDuration() : 0);
		}

		public override bool IsGamePlay => true;
	}
}
