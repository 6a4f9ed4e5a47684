/*
 * A step whose coroutine yields null every frame and never ends on its own.
 */
using System.Collections;

namespace ALSATO.LevelScheduling
{
	public class WaitForEver : LevelStep
	{
		public override IEnumerator Run(LevelScheduler scheduler, Level level)
		{
			while (true)
			{
				yield return null;
			}
		}

		public override bool IsGamePlay => false;
	}
}
