/*
 * Sends a character to work on a button (WorkState<T>), playing timedAnimation meanwhile.
 */
using ELRENOR.Core;

namespace ALSATO.StateParams
{
    public class WorkStateParam<T> : ParamForState<States.WorkState<T>> where T : GameButton
    {
        public T button;
        public TimedAnimation timedAnimation;

        public WorkStateParam(T button)
        {
            this.button = button;
        }
    }
}
