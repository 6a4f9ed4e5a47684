/*
 * Keeps player-progress helpers on PlayerData storage: a high-water mark of the furthest finished
 * level, and a cheat-menu entry that clears the saved score data of one level.
 */
using ELRENOR;
using UnityEngine;

namespace ALSATO
{
	public class ALSATOPlayerData
	{
		public const string playerMoneyKeyName = "PlayerMoney";
		public const string playerDiamondsKeyName = "PlayerDiamonds";

		public class CheatLevelAndResult
		{
			public Level level;
			public ScoreSystem.LevelResult result;
		}

		public static int MaxLevelFinished
		{
			get { return PlayerData.LoadInt("MaxLevelFinished", 0); }
			set
			{
				// Only a larger value is saved, so assigning 5 after 8 leaves 8 stored.
				if (value > MaxLevelFinished)
				{
					PlayerData.SaveInt("MaxLevelFinished", value);
				}
			}
		}

		[CheatFunction(CheatCategory.Data, true)]
		public static void DeleteProgress(CheatLevelAndResult aResult)
		{
			ScoreSystem.ClearLevelData(aResult.level);
		}

	}
}
