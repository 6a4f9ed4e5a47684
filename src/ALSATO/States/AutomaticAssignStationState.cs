/*
 * Sends a customer to a station without any player input. PrepareCustomer only collects the
 * matching stations, sorted by upgrade level, so no balloon or click listeners are set up. update
 * sends the customer to the first free station, starting from the highest upgrade level. The
 * selection and quick-assign hooks do nothing.
 */
using System.Collections.Generic;

namespace ALSATO.States
{
    public class AutomaticAssignStationState : AskForStationState
    {
        List<Station> potentialStations;

        protected override void PrepareCustomer()
        {
            potentialStations = new List<Station>();
            Station.GetMatchingStations(myParams.order.station, potentialStations);
            // The sort is ascending by upgrade level. Levels 2, 0, 1 become 0, 1, 2, and the
            // backward scan in update tries the level 2 station first.
            potentialStations.Sort((s1, s2) => s1.CurrentUpgradeLevel - s2.CurrentUpgradeLevel);
        }

        public override void OnSelected() { }
        public override void OnDeselected() { }


        public override void update(float deltaTime)
        {
            for (int i = potentialStations.Count - 1; i >= 0; i--)
            {
                Station station = potentialStations[i];
                if (station.IsFree())
                {
                    GoToStation(station);
                    // Returns without calling base.update, since GoToStation has already changed
                    // the state.
                    return;
                }
            }

            base.update(deltaTime);
        }

        protected override void OnGotoStation() { }
    }
}
