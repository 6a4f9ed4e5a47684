/*
 * A yield instruction that counts the expected customers from the level's order list, split into
 * persistent and normal. It subtracts one on each customerExit and adds a normal customer on each
 * createCustomer, so extra spawned customers are also waited for. It keeps waiting while the total
 * is positive and unregisters its listeners once the total reaches zero or below.
 */
using ELRENOR;
using static ELRENOR.GameEventSystem;
using System.Collections.Generic;
using UnityEngine;

namespace ALSATO.LevelScheduling
{
	public class WaitForAllClientExited : CustomYieldInstruction
	{
		public int normalClientCount ;
		public int persistentClientCount ;

		public WaitForAllClientExited(LevelScheduler levelScheduler)
		{
			normalClientCount = 0;
			persistentClientCount = 0;

			// On non-customer levels the counts stay at zero and no listeners are added, so
			// keepWaiting is false at once.
			if (levelScheduler.CurrentLevel is CustomerLevel level)
			{

				if (level.CustomerOrderList is List<CustomerParameters> list)
				{
					foreach (var customerParameters in list)
					{
						if (customerParameters.IsPersistant())
						{
							persistentClientCount++;
						}
						else
						{
							normalClientCount++;
						}
					}
				}

				Events.customerExit.AddListener(OnCustomerExit, this);
				Events.createCustomer.AddListener(AddClient, this);
			}
		}

		private void OnCustomerExit(Customer client)
		{
			// A null or destroyed customer is counted as a persistent exit.
			if (client is PersistentCustomer || !client)
			{
				persistentClientCount--;
			}
			else
			{
				normalClientCount--;
			}

			if (persistentClientCount + normalClientCount <= 0)
			{
				Events.customerExit.RemoveListener(OnCustomerExit, this);
				Events.createCustomer.RemoveListener(AddClient, this);
			}
		}
		
		private void AddClient(CustomerParameters client)
		{
			normalClientCount++;
		}

		public override bool keepWaiting => (persistentClientCount + normalClientCount) > 0;
	}
}
