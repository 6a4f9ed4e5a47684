/*
 * Picks which order to spawn when an extra customer is called. It gathers the stations used by the
 * last two active customers and by the next two scheduled orders, then ranks stations by how often
 * they appear in that list. It spawns a random non-persistent order, taken from outside the
 * upcoming window, whose first item belongs to the least-used station. If no station yields a
 * candidate, it falls back to any eligible order. SHOW_LOG keeps the conditional logging calls
 * compiled, collecting one report per call.
 */
#define SHOW_LOG
using ELRENOR;
using ELRENOR.Core;
using static ELRENOR.GameEventSystem;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace ALSATO.LevelScheduling
{
	class SurchargeCustomerCreator : ICustomerCaller {
		/// <summary>
		/// Sets how many orders, starting at the current index, have their stations avoided; the
		/// same orders are also kept out of the eligible list.
		/// </summary>
		const int FutureClientsRange = 2;
		/// <summary>
		/// Sets how many of the most recently added active customers have their current station
		/// avoided.
		/// </summary>
		const int PreviousClientsRange = 2;

		System.Text.StringBuilder sb;

		/// <summary>
		/// Duplicates are kept on purpose, because the number of repeats is each station's usage
		/// weight.
		/// </summary>
		readonly List<StationParameters> avoidStations = new List<StationParameters>(16);
		readonly List<StationUsage> stationUsage = new List<StationUsage>(16);
		readonly List<CustomerParameters> eligibleOrders = new List<CustomerParameters>(50);
	
		/// <summary>
		/// count starts as the number of avoid entries matching the station's parameters, and is
		/// later divided by how many stations share those parameters.
		/// </summary>
		struct StationUsage
		{
			public int count;
			public Station station;
		}
		[Conditional("SHOW_LOG")]
		void Log(string text)
		{
			sb = sb ?? new System.Text.StringBuilder(1000);
			sb.AppendLine(text);
		}
		[Conditional("SHOW_LOG")]
		void ClearLog()
		{
			sb = sb ?? new System.Text.StringBuilder(1000);
			sb.Clear();
		}
		[Conditional("SHOW_LOG")]
		void ShowLog() => Debug.Log(sb.ToString());

		/// <summary>
		/// The avoid list must be built before ComputeStationUsage counts against it. Stations are
		/// then tried from lowest usage, and the first one that yields a candidate wins. Passing
		/// null as the station in the fallback means any station.
		/// </summary>
		public void CallCustomer(WaitForNextClient nextClient)
		{
			ClearLog();
			Log($"Call customer client index {nextClient.currentCustomerIndex}");
			GetStationsToAvoid(nextClient);
			Log(avoidStations.Aggregate("Avoid : ".InYellow(), (string text, StationParameters station) => text + "  [" + station.name + "]"));

			ComputeStationUsage();

			for (int i = 0; i < stationUsage.Count; i++)
			{
				CreateEligibleOrderList(stationUsage[i].station, nextClient);
				if (SpawnRandomCustomerFromOrderList(eligibleOrders))
				{
					ShowLog();
					return;
				}
			}
			CreateEligibleOrderList(null, nextClient);
			SpawnRandomCustomerFromOrderList(eligibleOrders);
			ShowLog();
		}

		/// <summary>
		/// Returns false on an empty list so the caller can move on to the next station.
		/// </summary>
		bool SpawnRandomCustomerFromOrderList(List<CustomerParameters> orderList)
		{
			if (!orderList.Any())
			{
				Log("No orders to select");
				return false;
			}
			var selectedOrder = orderList.GetElementAtRandomIndex();
			Log(("Selected " + selectedOrder.ToString()).InYellow());
			Events.createCustomer.Invoke(selectedOrder);
			return true;
		}

		/// <summary>
		/// For example, with 10 orders and a current index of 4, candidates come from indices 0–3
		/// and 6–9, while 4 and 5 are skipped as upcoming orders.
		/// </summary>
		void CreateEligibleOrderList(Station station, WaitForNextClient nextClient)
		{
			eligibleOrders.Clear();

			int currentClient = nextClient.currentCustomerIndex;
			List<CustomerParameters> orders = nextClient.level.CustomerOrderList;
			TryAddOrder(station, 0, currentClient, orders);
			// When currentClient + 2 reaches orders.Count, this range is empty.
			TryAddOrder(station, currentClient + FutureClientsRange, orders.Count, orders);
			Log(eligibleOrders.Aggregate(("Eligible list for " + (station ? station.name : "Any station") + " ").InYellow(), (string str, CustomerParameters order) => $"{str}  [{order.orderList[0].station.name} {order.GetTime()}]"));

		}

		/// <summary>
		/// iEnd is exclusive. Persistent orders are never eligible. A null station accepts every
		/// order; otherwise an order qualifies only when its first item's station matches this
		/// station's parameters.
		/// </summary>
		void TryAddOrder(Station station, int iStart, int iEnd, List<CustomerParameters> orders)
		{
			for (int i = iStart; i < iEnd; i++)
			{
				var cp = orders[i];
				if (cp.IsPersistant())
				{
					continue;
				}
				if (!station || station.parameters == cp.orderList[0].station)
				{
					eligibleOrders.Add(cp);
				}
			}
		}

		void ComputeStationUsage()
		{
			stationUsage.Clear();
			int ns= Station.GetStationsCount();
			while (--ns >= 0)
			{
				var station = Station.GetStation(ns);
				// Stations without services are never ranked, so they are never chosen.
				if (!station.parameters.services.Any())
					continue;
				int count = avoidStations.Count(avoidStation => avoidStation == station.parameters);
				stationUsage.Add(new StationUsage { count = count, station = station });
			}
			// Sorts in ascending order of usage, with the least-avoided station first.
			stationUsage.Sort((StationUsage su1, StationUsage su2) => su1.count - su2.count);
			Log(stationUsage.Aggregate("Usages Raw: ".InYellow(), (string text, StationUsage usage) => $"{text}  [{usage.station.parameters.name} {usage.count}]"));

			// Usage is normalised by the number of identical stations, using integer division. For
			// example, two avoid entries spread over two identical stations give 1, while one
			// entry gives 0. The list is re-sorted afterwards.
			for (int i = 0; i < stationUsage.Count; i++)
			{
				var st = stationUsage[i];
				// This is at least 1, because the station itself is counted.
				int divider = CountSameStations(st.station.parameters);
				st.count /= divider;
				stationUsage[i] = st;
			}
			stationUsage.Sort((StationUsage su1, StationUsage su2) => su1.count - su2.count);
			Log(stationUsage.Aggregate("Usages : ".InYellow(), (string text, StationUsage usage) => $"{text}  [{usage.station.parameters.name} {usage.count}]"));
		}

		int CountSameStations(StationParameters stationParameters)
		{
			int count = 0;
			int ns = Station.GetStationsCount();
			while (--ns >= 0)
			{
				if (Station.GetStation(ns).parameters == stationParameters)
				{
					count++;
				}
			}
			return count;
		}

		void AvoidStation(Customer customer)
		{
			// Customers without a current order add nothing.
			StationParameters stationParameters = customer.currentOrder?.station;
			if (stationParameters)
				avoidStations.Add(stationParameters);
		}

		void AvoidStation(CustomerParameters customerParameters)
		{
			// Uses the station of the order's first item; null parameters add nothing.
			StationParameters stationParameters = (customerParameters?.orderList[0])?.station;
			if (stationParameters)
				avoidStations.Add(stationParameters);
		}

		void GetStationsToAvoid(WaitForNextClient nextClient)
		{
			avoidStations.Clear();
			GetStationsToAvoidFromExistingClients();
			GetStationToAvoidFromNextClients(nextClient, FutureClientsRange);
		}

		void GetStationToAvoidFromNextClients(WaitForNextClient nextClient, int futureClientsRange)
		{
			if (nextClient.level.CustomerOrderList == null)
				throw new ArgumentNullException("orderList");
			
			List<CustomerParameters> orderList = nextClient.level.CustomerOrderList;
			// The window is clamped to the list end. For example, at index 8 of 9 orders, only
			// index 8 is read.
			int end = Mathf.Min(nextClient.currentCustomerIndex + futureClientsRange, orderList.Count);
			for (int i = nextClient.currentCustomerIndex; i < end; i++)
			{
				AvoidStation(orderList[i]);
			}
		}

		void GetStationsToAvoidFromExistingClients()
		{
			CustomerSpawner cs = Singleton<CustomerSpawner>.Instance;
			int count = cs.activeCustomers.Count;
			// Math.Max keeps the start at zero when fewer than two customers are active.
			for (int i = Math.Max(0, count - PreviousClientsRange); i < count; i++)
			{
				Customer customer = cs.activeCustomers[i];
				AvoidStation(customer);
			}
		}
	}
}
