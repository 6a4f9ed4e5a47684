/*
 * Names the two turning directions a circle gesture can be drawn in.
 */
namespace ALSATO
{
    public enum CircleDirection
    {
        ClockWise,
        AntiClockWise
    }
}
