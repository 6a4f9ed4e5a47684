/*
 * A customer asks for the station of its order.
 */
using ELRENOR.Core;

namespace ALSATO.StateParams
{
    public class AskForStationParam : ParamForState<States.AskForStationState>
    {
        public CustomerParameters.Order order;

        public AskForStationParam(CustomerParameters.Order order)
        {
            this.order = order;
        }
    }
}
