/*
 * A customer gives up the station it holds and walks out by its exit point, where it leaves the level.
 */
namespace ALSATO.States
{
    public class GotoExitState : MoveToState
    {
        public override void begin()
        {
            Station station = _context.currentStation;
            if (station && station.GetOccupant() == _context)
            {
                station.FreeStation();
            }
            _context.currentStation = null;
            _context.Character.CloseBalloon();
            base.begin();
        }

        protected override void Arrived()
        {
            if (_context is Customer customer)
            {
                customer.OnExitReached();
            }
        }
    }
}
