/*
 * Plays a rewarded outro ad only when at least one star was reached. On a play error it just warns
 * when StopOnAdError is set and the device is offline; it never aborts.
 */
using ELRENOR;
using System.Collections;

namespace ALSATO.LevelScheduling
{
	public class ShowAdOutroLevelStep : ShowAdLevelStep
	{
		protected override bool ShowCondition(LevelScheduler scheduler)
		{
			if (ScoreSystem.Instance.GetStarsReached() > 0)
			{
				// Clearing the stored level here means the next intro ad shows even on the same
				// level.
				lastIntroPlayedOnLevel = null;
				return true;
			}
			return false;
		}
		
		protected override string Placement => "rewardedVideo";

		protected override IEnumerator CheckOnline(LevelScheduler scheduler)
		{
			if (!AdsManager.StopOnAdError)
			{
				yield break;
			}
			if (InternetCheck.OffLine())
			{
				yield return AdsManager.WarnAboutAdsProblem();
			}
		}
	}
}
