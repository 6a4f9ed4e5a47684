/*
 * A level-time wait that steps through the level's customer order list, where each
 * SwitchToNextClient re-arms the wait with the next entry's time. Level time includes the
 * scheduler's gained time. For a non-empty list it also forwards nextClientCalled to the
 * configured customer caller, and it unregisters when the level is cleared.
 */
using ELRENOR;
using ELRENOR.Core;
using static ELRENOR.GameEventSystem;
using System;
using System.Diagnostics;
using UnityEngine;

namespace ALSATO.LevelScheduling
{
	public class WaitForNextClient : WaitForLevelTime
	{
		public readonly CustomerLevel level;
		public readonly int customerListCount;
		int nextCustomerIndex;

		/// <summary>
		/// nextCustomerIndex points past the last entry returned. For example, after two switches
		/// next is 2 and current is 1; before any switch, current is 0.
		/// </summary>
		public int currentCustomerIndex => Math.Max(0, nextCustomerIndex - 1);

		readonly ICustomerCaller customerCaller;

		public WaitForNextClient(LevelScheduler scheduler) : base (0)
		{
			nextCustomerIndex = 0;
			level = scheduler.CurrentLevel as CustomerLevel;
			if (!level)
				return;
			// A null list counts as empty, so SwitchToNextClient returns null straight away.
			customerListCount = level.CustomerOrderList?.Count ?? 0;
			if (customerListCount > 0)
			{
				using (var events = Context(this)) {
					customerCaller = ScriptableObjectSingleton<GameParameters>.Instance.GetCustomerCaller();
					if (customerCaller != null)
					{
						events.nextClientCalled.AddListener(OnCallNextClient);
					}
					events.onClearLevel.AddListener(Shutdown);
				}
			}
		}
		private void Shutdown() => UnregisterFromAllEvents(this);

		/// <summary>
		/// Adds LevelScheduler.TotalGainedTime to the base level time.
		/// </summary>
		public override int LevelTime => LevelScheduler.TotalGainedTime + base.LevelTime;

		[Conditional("DEBUG_SCHEDULER")]
		public void Log(string txt)
		{
			txt = (LevelTime.ToString() + " WFNC" + this.ToString()).InColor(Color.green);
		}

		void OnCallNextClient()
		{
			customerCaller.CallCustomer(this);
		}

		public CustomerParameters SwitchToNextClient()
		{
			if (nextCustomerIndex >= customerListCount)
			{
				return null;
			}

			// The post-increment returns this entry while advancing the index to the next one.
			CustomerParameters currentCustomer = level.CustomerOrderList[nextCustomerIndex++];
			Set(currentCustomer.GetTime());
			return currentCustomer;
		}
	}
}
