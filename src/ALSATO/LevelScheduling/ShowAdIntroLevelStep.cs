/*
 * Plays an interstitial intro ad unless one already completed for the current level. When
 * StopOnAdError is set and the ad fails to play, it returns to the world map and aborts the
 * scheduler if the ad was skipped or the device is offline.
 */
using ELRENOR;
using System.Collections;

namespace ALSATO.LevelScheduling
{
	public class ShowAdIntroLevelStep : ShowAdLevelStep
	{
		protected override bool ShowCondition(LevelScheduler scheduler) => scheduler.CurrentLevel != lastIntroPlayedOnLevel;

		protected override string Placement => "interstitialVideo";
		
		protected override IEnumerator CheckOnline(LevelScheduler scheduler)
		{
			if (!AdsManager.StopOnAdError)
			{
				yield break;
			}
			// A skip goes straight to the world map, while being offline first shows the ads
			// warning.
			if (skipped || InternetCheck.OffLine())
			{
				if (!skipped)
				{
					yield return AdsManager.WarnAboutAdsProblem();
				}
				LevelsManifest.LoadWorldMap();
				scheduler.Abort = true;
			}
		}
	}


}
