/*
 * Opens the shop between levels and waits for the shoppingFinished event. It does nothing when no
 * shop prefab is configured, and it shows a red cheat message instead when the skip-shop check
 * holds.
 */
using ELRENOR;
using static ELRENOR.GameEventSystem;
using System.Collections;

namespace ALSATO.LevelScheduling
{
	public class ShowShopLevelStep : LevelStep
	{
		public override IEnumerator Run(LevelScheduler scheduler, Level level)
		{
			var shopPrefab = ScriptableObjectSingleton<GameParameters>.Instance.shopPrefab;
			if (shopPrefab)
			{
				if (LevelScheduler.LDSkipShop())
				{
					CheatMessages.Display("SHOP SKIPPED".InRed());
				}
				else
				{
					// The listener exists before StartShop is called, so a finish event raised
					// during that call is still caught. Disposing it afterwards removes the
					// listener.
					using (var waitForShoppingFinished = new WaitForEvent(Events.shoppingFinished, this)) {
						Shop.StartShop();
				
						yield return waitForShoppingFinished;
					}
				}
			}
		}

		public override bool IsGamePlay => false;
	}
}
