/*
 * Runs the customer phase of a level as a coroutine. It walks the level's customer order list
 * through a WaitForNextClient, waiting for each entry's time and then announcing that entry as
 * either a persistent customer to find or a new customer to spawn. Once the list is used up, it
 * does one of two things: it waits until no clients remain and grants the time bonus, or it simply
 * waits out the level duration.
 */
using ELRENOR;
using static ELRENOR.GameEventSystem;
using System.Collections;
using UnityEngine;

namespace ALSATO.LevelScheduling
{
	public class ServeCustomersLevelStep : LevelStep
	{
		CustomerLevel customerLevel;

		static bool AnyRemainingClients()
		{
			return PersistentCustomerManager.ActiveClients() || CustomerSpawner.ActiveClients();
		}

		public override bool IsGamePlay => true;

		public override IEnumerator Run(LevelScheduler scheduler, Level level)
		{
			customerLevel = scheduler.CurrentLevel as CustomerLevel;
			// Levels that are not customer levels end this step at once.
			if (!customerLevel)
			{
				yield break;
			}

			var waitForNextClient = new WaitForNextClient(scheduler);
			while (true)
			{
				// SwitchToNextClient also re-arms the waiter with this entry's time, so it must
				// run before the yield below. It returns null once the index reaches the list
				// count, which ends the loop.
				CustomerParameters currentCustomer = waitForNextClient.SwitchToNextClient();
				if (currentCustomer == null)
				{
					break;
				}
				yield return waitForNextClient;
				if (currentCustomer.IsPersistant())
				{
					Events.findPersistentCustomer.Invoke(currentCustomer);
				}
				else
				{
					Events.spawnCustomer.Invoke(currentCustomer);
				}
			}

			if (customerLevel.CanCallNextCustomer)
			{
				Events.lastCustomerSpawned.Invoke();
				// This is polled once per frame until neither the persistent manager nor the
				// spawner reports active clients.
				while (AnyRemainingClients())
				{
					yield return null;
				}

				yield return new WaitForSeconds(2);
				yield return TimeBonus.GiveBonus();
			}
			else
			{
				yield return new WaitForLevelTime(customerLevel.GetDuration());
			}
		}
	}
}
