/*
 * A customer at the station of its order asks for the order's service.
 */
using ELRENOR.Core;

namespace ALSATO.StateParams
{
    public class AskForServiceParam : ParamForState<States.AskForServiceState>
    {
        public CustomerParameters.Order order;

        public AskForServiceParam(CustomerParameters.Order order)
        {
            this.order = order;
        }
    }
}
