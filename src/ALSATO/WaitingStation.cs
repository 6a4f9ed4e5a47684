/*
 * A seat of the waiting room, where a new customer waits to be sent to the station of its first order. Leaving it
 * raises customerLeftWaitingStation.
 */
using ELRENOR;

namespace ALSATO
{
    public class WaitingStation : Station
    {
        public static WaitingStation GetFreeWaitingStation()
        {
            for (int i = 0; i < GetStationsCount(); i++)
            {
                if (GetStation(i) is WaitingStation seat && seat.IsFree())
                {
                    return seat;
                }
            }
            return null;
        }

        public override void FreeStation()
        {
            Customer customer = GetOccupant();
            base.FreeStation();
            if (customer)
            {
                GameEventSystem.Events.customerLeftWaitingStation.Invoke(customer);
            }
        }

        public override bool CanHeroWorkOnButton(Hero hero) => false;
    }
}
