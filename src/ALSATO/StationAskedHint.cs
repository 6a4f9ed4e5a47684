/*
 * Hint for a customer waiting to be sent to a station: points at the best free station for the order of a customer
 * still asking, some time after the last request or station click.
 */
using System.Collections.Generic;
using ELRENOR;
using ALSATO.LevelScheduling;

namespace ALSATO
{
    public class StationAskedHint : GameHint
    {
        public const int defaultPriority = 90;
        /// <summary>
        /// Customers that raised customerAskStation during this shift, kept in the order they
        /// asked. GetGameButtonHint prunes the list, so the earliest customer still asking is
        /// looked at first.
        /// </summary>
        protected List<Customer> askingCustomers = new List<Customer>();
        /// <summary>
        /// Level time (ms) of the last station request or station click. The hint becomes due
        /// productAskedHintAppearanceDelay after it.
        /// </summary>
        protected int lastTimePlayerWasActive = 0;

        public override int Priority => defaultPriority;

        /// <summary>
        /// For example, a last activity at 12000 with a delay of 5000 gives 17000.
        /// </summary>
        protected override int showHintAtLevelTime =>
            lastTimePlayerWasActive + ScriptableObjectSingleton<GameParameters>.Instance.productAskedHintAppearanceDelay;

        protected override void Init(EventHolder events)
        {
            events.startOfShift.AddListener(callback: OnStartOfShift);
            events.customerAskStation.AddListener(callback: OnCustomerAskStation);
            events.stationClicked.AddListener(callback: OnStationClicked);
        }

        protected void OnStartOfShift(Level level)
        {
            askingCustomers.Clear();
        }

        protected void OnCustomerAskStation(Customer customer)
        {
            // The Contains check keeps each customer once even if it asks again. The timestamp is
            // reset on every ask, which pushes the hint back.
            if (!askingCustomers.Contains(item: customer)) askingCustomers.Add(item: customer);
            lastTimePlayerWasActive = LevelScheduler.LevelTime;
        }

        protected void OnStationClicked(Station station)
        {
            lastTimePlayerWasActive = LevelScheduler.LevelTime;
            // A click hides a shown hint and restarts the delay before it can appear again.
            HintManager.Instance.RequestHideHint(gameHint: this);
        }

        public override void Update()
        {
            // Hides the hint as soon as no asking customer has a free best station, before the
            // base update runs.
            if (showingHint && !WantToShowHint()) HintManager.Instance.RequestHideHint(gameHint: this);
            base.Update();
        }

        public override bool WantToShowHint()
        {
            // The Unity object converts to bool, so this is true only when a live station was
            // found.
            return GetGameButtonHint();
        }

        public override GameButton GetGameButtonHint()
        {
            // Drops destroyed customers and those no longer in AskForStationState, so served or
            // leaving customers stop counting.
            askingCustomers.RemoveAll(c => !c || c.GetCurrentStateType() != typeof(States.AskForStationState));
            foreach (Customer customer in askingCustomers)
            {
                // The first customer whose best station is free wins. A station that exists but is
                // occupied moves the search on to the next customer.
                Station station = Station.GetBestAvailableStationWithParameters(customer.currentOrder.station);
                if (station && station.IsFree()) return station;
            }
            return null;
        }

        public override string GetStatusString()
        {
            return "Customers asking = " + askingCustomers.Count;
        }
    }
}
