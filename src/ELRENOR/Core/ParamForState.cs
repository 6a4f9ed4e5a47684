/*
 * Ties a BaseParam to state type ST by recording typeof(ST) as stateType when it is constructed.
 */
namespace ELRENOR.Core
{
    public class ParamForState<ST> : BaseParam
    {
        public ParamForState()
        {
            stateType = typeof(ST);
        }
    }
}
