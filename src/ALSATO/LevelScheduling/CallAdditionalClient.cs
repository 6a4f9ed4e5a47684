/*
 * Tries to spawn a customer order whose first station differs from the stations already in play.
 * It first records the stations of active customers and of the next upcoming non-persistent order
 * into static usage lists. It then walks tryList, where each entry is a set of those lists to
 * avoid, collects the non-persistent orders whose first station is not avoided, and spawns a
 * random one through the createCustomer event. If every set leaves no order, it spawns from all
 * non-persistent orders. With SHOW_LOG defined, every step is written into one StringBuilder and
 * printed once per call.
 */
#define SHOW_LOG

using ELRENOR;
using ELRENOR.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using UnityEngine;

namespace ALSATO.LevelScheduling
{
    /// <summary>
    /// Creates a client and tries to see to it that unrepresented stations are visited
    /// </summary>
    class CallAdditionalClient : ICustomerCaller
    {
        /// <summary>
        /// How many upcoming non-persistent orders GetUsageFromNextClients records before it stops
        /// scanning.
        /// </summary>
        private const int FutureClientsRange = 1;
        private const int PreviousClientsRange = 1;

        /// <summary>
        /// Working set of stations to avoid. TryWith rebuilds it from each tryList entry, and it is
        /// emptied before the fallback so that only the persistence filter applies.
        /// </summary>
        private readonly UsageList avoidList = new UsageList(50);
        /// <summary>
        /// Reused buffer that CreateEligibleOrderList fills and the spawn step reads; it is cleared
        /// at the start of each build.
        /// </summary>
        private readonly List<CustomerParameters> eligibleOrders = new List<CustomerParameters>(50);

        public void CallCustomer(WaitForNextClient nextClient)
        {
            // Must run before any other logging call, because it creates the StringBuilder that
            // every Log call appends to.
            ClearLog();

            Log($"{GetType().Name}.CallCustomer @ time {LevelScheduler.LevelTime}");

            LogCurrentList(nextClient.level.CustomerOrderList, nextClient.currentCustomerIndex);
            LogCurrentStations();

            // Fills the static usage lists that the tryList entries point at, so it has to happen
            // before the loop reads them.
            GetStationsUsage(nextClient);

            bool success = false;

            // Stops at the first entry that yields an eligible order. Example: waiting stations
            // {A}, next {B} and others {C}, with orders starting only at A, B and C: allClients
            // avoids all three and leaves nothing, then waitingAndFutureClients avoids A and B and
            // lets C through.
            for (int i = 0; i < tryList.Count && !success; i++)
            {
                var lists = tryList[i];

                success = TryWith(nextClient, lists);

                Log(success ? "Success" : "Failure");
            }

            if (!success)
            {
                // An empty avoid list makes CreateEligibleOrderList keep every non-persistent
                // order; if all orders are persistent, nothing is spawned.
                avoidList.Clear();
                CreateEligibleOrderList(nextClient);
                SpawnRandomCustomerFromOrderList(eligibleOrders);
            }

            ShowLog();
        }

        /// <summary>
        /// Merges the given lists into avoidList, rebuilds the eligible orders and spawns one at
        /// random. Returns false without spawning when nothing is eligible. A tryList entry arrives
        /// here as the params array itself.
        /// </summary>
        private bool TryWith(WaitForNextClient nextClient, params UsageList[] listsToAvoid)
        {
            avoidList.Clear();

            avoidList.AddUsages(listsToAvoid);
            avoidList.SortUsages();

            LogUsageList(avoidList, "Try with list :");

            CreateEligibleOrderList(nextClient);

            if (eligibleOrders.Count > 0)
            {
                SpawnRandomCustomerFromOrderList(eligibleOrders);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns false and spawns nothing for an empty list; otherwise it raises createCustomer
        /// with one randomly chosen order and returns true.
        /// </summary>
        private bool SpawnRandomCustomerFromOrderList(List<CustomerParameters> orderList)
        {
            if (!orderList.Any())
            {
                Log("No orders to select");
                return false;
            }

            var customer = orderList.GetElementAtRandomIndex();

            Log(("Selected " + customer).InYellow());

            GameEventSystem.Events.createCustomer.Invoke(customer);

            return true;
        }

        /// <summary>
        /// Keeps the orders that are not persistent and whose first station matches no
        /// stationParameters entry in avoidList, in the level's own list order.
        /// </summary>
        private void CreateEligibleOrderList(WaitForNextClient nextClient)
        {
            eligibleOrders.Clear();

            foreach (var order in nextClient.level.CustomerOrderList)
            {
                if (order.IsPersistant())
                    continue;

                var station = order.FirstStation;
                if (avoidList.Any(u => u.stationParameters == station))
                    continue;

                eligibleOrders.Add(order);
            }

            Log(eligibleOrders.Aggregate("Eligible list ".InYellow(),
                (str, order) => $"{str}  [{order.FirstStation.name} {order.GetTime()}]"));
        }

        /// <summary>
        /// Refreshes the waiting, other and next-client lists. avoidList is only reset here;
        /// TryWith fills it later.
        /// </summary>
        private void GetStationsUsage(WaitForNextClient nextClient)
        {
            avoidList.Clear();

            GetUsageFromPreviousClients();
            GetUsageFromNextClients(nextClient, FutureClientsRange);
        }

        /// <summary>
        /// Scans from currentCustomerIndex forward, skipping persistent orders and recording the
        /// rest until usedByNextClients reaches futureClientsRange entries. Example: with range 1
        /// and orders [persistent at X, A, B] from index 0, X is skipped, A is recorded and the
        /// scan stops.
        /// </summary>
        private void GetUsageFromNextClients(WaitForNextClient nextClient, int futureClientsRange)
        {
            Log("Building future clients list".InOrange());

            // Throws here when the level has no order list.
            var orderList = nextClient.level.CustomerOrderList ?? throw new ArgumentNullException("orderList");
            int currentIndex = nextClient.currentCustomerIndex;

            usedByNextClients.Clear();

            for (int i = currentIndex; i < orderList.Count; i++)
            {
                var order = orderList[i];

                Log($"order {order.GetTime()} {order.FirstStation.name}");

                if (order.IsPersistant())
                {
                    Log("Persistent, bailing out");

                    continue;
                }

                Log("Added");

                usedByNextClients.AddUsage(order);

                if (usedByNextClients.Count >= futureClientsRange)
                    break;
            }

            LogUsageList(usedByNextClients, "Future : ");
        }

        /// <summary>
        /// Walks the active customers from the end and files each one by its current station.
        /// Customers at checkout or a persistent spawn go to excluded, waiting ones go to
        /// usedByWaitingClients, and those at any other station that offers a service go to
        /// usedByOtherClients.
        /// </summary>
        private void GetUsageFromPreviousClients()
        {
            usedByWaitingClients.Clear();
            usedByOtherClients.Clear();
            excluded.Clear();

            var customerSpawner = Singleton<CustomerSpawner>.Instance;

            for (int i = customerSpawner.activeCustomers.Count; --i >= 0;)
            {
                var customer = customerSpawner.activeCustomers[i];

                switch (customer.currentStation)
                {
                    // A customer with no current station is not counted anywhere.
                    case null:
                        break;
                    case CheckoutStation _: // checkout station
                    case PersistentCustomerSpawnStation _: // Persistent customer
                        excluded.AddUsage(customer.Parameters);
                        break;
                    case WaitingStation _: // waiting station
                        usedByWaitingClients.AddUsage(customer.Parameters);
                        break;
                    default:
                        // A station without services does not count as occupied.
                        if (customer.currentStation.parameters.services.Any())
                            usedByOtherClients.AddUsage(customer.Parameters);
                        break;
                }
            }

            LogUsageList(usedByWaitingClients, "Waiting : ");
            LogUsageList(usedByOtherClients, "Others : ");
        }

        #region Debug

        /// <summary>
        /// Created lazily by ClearLog and reused across calls.
        /// </summary>
        private StringBuilder sb;

        /// <summary>
        /// Calls to this method are dropped unless SHOW_LOG is defined in the calling file, which
        /// the #define at the top does.
        /// </summary>
        [Conditional("SHOW_LOG")]
        void Log(string text)
        {
            sb.AppendLine(text);
        }

        [Conditional("SHOW_LOG")]
        void ClearLog()
        {
            if (sb == null)
                sb = new StringBuilder(1000);

            sb.Clear();
        }

        [Conditional("SHOW_LOG")]
        void ShowLog()
        {
            UnityEngine.Debug.Log(sb);
        }

        [Conditional("SHOW_LOG")]
        private void LogUsageList(UsageList list, string title)
        {
            sb.Append(title.InYellow());
            sb.Append($" {list.Count} :");

            foreach (var usage in list)
                sb.Append("  " + usage);

            sb.AppendLine();
        }

        /// <summary>
        /// Colors the entry red when persistent, green when current, yellow when both, and white
        /// otherwise. It is reached only through LogCurrentList.
        /// </summary>
        private void LogOrder(CustomerParameters client, bool isCurrent)
        {
            float flags = (client.IsPersistant() ? 1 : 0) + (isCurrent ? 1 : 0);
            var color = flags > 0
                ? new Color((client.IsPersistant() ? 1 : 0), isCurrent ? 1 : 0, 0)
                : Color.white;

            sb.Append((
                $"  [{client.FirstStation.name} @ {client.GetTime()} {(client.IsPersistant() ? "P" : "N")}]")
                .InColor(color));
        }

        [Conditional("SHOW_LOG")]
        private void LogCurrentList(List<CustomerParameters> orders, int current)
        {
            sb.Append("Current order list : ".InYellow());

            for (int i = 0; i < orders.Count; i++)
            {
                LogOrder(orders[i], i == current);
            }

            sb.AppendLine();
        }

        [Conditional("SHOW_LOG")]
        private void LogCurrentStations()
        {
            // Collects stations that offer a service, only to log them.
            existingStations.Clear();

            for (int i = Station.GetStationsCount(); --i >= 0; )
            {
                var s = Station.GetStation(i);

                if (s.parameters.services.Any())
                    existingStations.AddUsage(s.parameters);
            }

            LogUsageList(existingStations, "Existing :");
        }

        #endregion

        #region Try Lists

        /// <summary>
        /// Static, so shared by all instances. The arrays below hold these same objects, so
        /// clearing and refilling them changes what every tryList entry sees. Static fields
        /// initialize in text order, so these must stay above the arrays, or the arrays would
        /// contain nulls.
        /// </summary>
        static readonly UsageList existingStations = new UsageList(12);
        static readonly UsageList excluded = new UsageList(12);
        static readonly UsageList usedByWaitingClients = new UsageList(5);
        static readonly UsageList usedByNextClients = new UsageList(1);
        static readonly UsageList usedByOtherClients = new UsageList(1);

        static readonly UsageList[] allClients = new UsageList[] { usedByWaitingClients, usedByNextClients, usedByOtherClients };
        static readonly UsageList[] waitingAndFutureClients = new UsageList[] { usedByWaitingClients, usedByNextClients };
        static readonly UsageList[] waitingClients = new UsageList[] { usedByWaitingClients };
        static readonly UsageList[] futureClients = new UsageList[] { usedByNextClients };

        /// <summary>
        /// Tried from strictest to loosest: avoid all visible clients' stations, then drop
        /// other-station clients, then avoid only waiting clients, then only the next client.
        /// </summary>
        static readonly List<UsageList[]> tryList = new List<UsageList[]>
        {   
            // First, exclue all visible clients : Waiting, Working and Next
            allClients,

            // If there is not enough order, include work clients
            waitingAndFutureClients,
            waitingClients,
            futureClients
        };
        #endregion
    }
}
