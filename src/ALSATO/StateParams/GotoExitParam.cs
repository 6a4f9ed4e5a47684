/*
 * Sends a customer out of the level by the given exit point.
 */
namespace ALSATO.StateParams
{
    public class GotoExitParam : MoveToParam
    {
        public GotoExitParam(AnchorPoint exitPoint) : base(exitPoint)
        {
            stateType = typeof(States.GotoExitState);
        }
    }
}
