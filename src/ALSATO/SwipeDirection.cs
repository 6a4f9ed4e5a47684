/*
 * Swipe directions are numbered counterclockwise from Right, so the value times 90 gives the angle
 * in degrees: Up = 1 gives 90.
 */
namespace ALSATO
{
    public enum SwipeDirection
    {
        Right = 0,
        Up = 1,
        Left = 2,
        Down = 3
    }
}
