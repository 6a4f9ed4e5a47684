using System.Collections;

namespace ALSATO.LevelScheduling
{
	public class WaitForTimeLevelStep : LevelStep
	{
		public override IEnumerator Run(LevelScheduler scheduler, Level level)
		{
			var levelTime = scheduler.CurrentLevel as CustomerLevel;
			yield return new WaitForLevelTime(levelTime ? levelTime.GetDuration() : 0);
		}

		public override bool IsGamePlay => true;
	}
}
