/*
 * Extends the level-time wait so that setting pause holds it whatever time remains.
 */
namespace ALSATO
{
	public class PausableWaitForFlexibleLevelTime : WaitForFlexibleLevelTime
	{
		public bool pause;

		public PausableWaitForFlexibleLevelTime() : base(0)
		{
			pause = false;
		}

		public override bool keepWaiting => pause || base.keepWaiting;
	}
}
