/*
 * The hero works on an objective, playing timedAnimation meanwhile.
 */
using ELRENOR.Core;

namespace ALSATO.StateParams
{
    public class WorkOnObjectiveStateParam : ParamForState<States.WorkOnObjectiveState>
    {
        public BaseObjective objective;
        public TimedAnimation timedAnimation;

        public WorkOnObjectiveStateParam(BaseObjective objective)
        {
            this.objective = objective;
        }
    }
}
