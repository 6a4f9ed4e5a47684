/*
 * Provides the shared flow for ad steps, where subclasses choose whether to show, the placement
 * and how to react to a play error. Run resets the skip flag, listens for the skip event and waits
 * for the ad. It then either runs CheckOnline or records the current level in
 * lastIntroPlayedOnLevel, which the intro step compares against and the outro step clears.
 */
using ELRENOR;
using static ELRENOR.GameEventSystem;
using System.Collections;

namespace ALSATO.LevelScheduling
{
	public abstract class ShowAdLevelStep : LevelStep
	{
		protected bool skipped;
		/// <summary>
		/// This is static, so every ad step instance reads and writes the same value.
		/// </summary>
		protected static Level lastIntroPlayedOnLevel;

		protected abstract bool ShowCondition(LevelScheduler scheduler);
		protected abstract string Placement {get;}
		protected abstract IEnumerator CheckOnline(LevelScheduler scheduler);

		public override IEnumerator Run(LevelScheduler scheduler, Level level)
		{
			// Reset before each run so that a skip from an earlier run cannot reach CheckOnline.
			skipped = false;
			if (!ShowCondition(scheduler))
			{
				yield break;
			}

			var adsManager = Singleton<AdsManager>.Instance;
			if (adsManager)
			{
				using (var context = Context(this)) {
					context.OnAdSkipped.AddListener(()=> skipped = true);
				}

				yield return adsManager.ShowAd(level, Placement);
				if (adsManager.Status == AdsManager.AdsStatus.PlayError)
				{
					yield return CheckOnline(scheduler);
				}
				else
				{
					lastIntroPlayedOnLevel = scheduler.CurrentLevel;
				}
				// Drops the skip listener registered above once the ad and any error handling are
				// done.
				UnregisterFromAllEvents(this);
			}
		}

		public override bool IsGamePlay => false;
	}
}
