/*
 * A customer of a level's schedule: when it comes (ms of level time), whether it is a persistent customer of the
 * scene, and its orders, each a station to go to and the service asked for there.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ALSATO
{
    [Serializable]
    public class CustomerParameters
    {
        [Serializable]
        public class Order
        {
            public StationParameters station;
            public Service service;

            public Order(StationParameters station, Service service)
            {
                this.station = station;
                this.service = service;
            }

            public override string ToString() => (station ? station.name : "no station") + " / " + (service ? service.name : "no service");
        }

        [SerializeField] int time;
        [SerializeField] bool persistent;
        public List<Order> orderList = new List<Order>();

        public StationParameters FirstStation => orderList.Count > 0 ? orderList[0].station : null;

        public int GetTime() => time;

        public bool IsPersistant() => persistent;

        // A copy with its own orders, for a customer to change.
        public CustomerParameters Copy()
        {
            return new CustomerParameters { time = time, persistent = persistent, orderList = orderList.ConvertAll(o => new Order(o.station, o.service)) };
        }

        public override string ToString() => $"Customer @{time}{(persistent ? " persistent" : "")}: {string.Join(", ", orderList)}";
    }
}
