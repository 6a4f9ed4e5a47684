/*
 * How many times each kind of station is used by a set of customer orders (the most used first once sorted).
 */
using System.Collections.Generic;

namespace ALSATO.LevelScheduling
{
    public class UsageList : List<UsageList.Usage>
    {
        public class Usage
        {
            public StationParameters stationParameters;
            public int count;

            public override string ToString() => (stationParameters ? stationParameters.name : "none") + " x" + count;
        }

        public UsageList(int capacity) : base(capacity)
        {
        }

        // Every station the customer's orders go to.
        public void AddUsage(CustomerParameters customer)
        {
            // A null customer or order list adds nothing.
            if (customer?.orderList == null)
            {
                return;
            }
            foreach (var order in customer.orderList)
            {
                AddUsage(order.station);
            }
        }

        public void AddUsage(StationParameters station, int count = 1)
        {
            // Linear search by station; a null station gets its own entry, shown as "none".
            Usage usage = Find(u => u.stationParameters == station);
            if (usage == null)
            {
                // New stations are appended in first-seen order until SortUsages runs.
                Add(usage = new Usage { stationParameters = station });
            }
            usage.count += count;
        }

        /// <summary>
        /// Counts are merged per station: lists A x2 and A x1, B x1 add A x3 and B x1.
        /// </summary>
        public void AddUsages(params UsageList[] lists)
        {
            foreach (UsageList list in lists)
            {
                foreach (Usage usage in list)
                {
                    AddUsage(usage.stationParameters, usage.count);
                }
            }
        }

        /// <summary>
        /// Descending by count; List.Sort is unstable, so stations with equal counts may change
        /// order.
        /// </summary>
        public void SortUsages() => Sort((a, b) => b.count.CompareTo(a.count));
    }
}
