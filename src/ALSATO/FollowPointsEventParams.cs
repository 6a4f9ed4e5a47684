/*
 * Event payload carrying a character, a point index and a reverse flag.
 */
namespace ALSATO
{
    public struct FollowPointsEventParams
    {
        public Character character;
        public int pointIndex;
        public bool reverse;
    }
}
