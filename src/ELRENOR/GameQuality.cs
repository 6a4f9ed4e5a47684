/*
 * One quality level of the game: the engine quality settings it applies.
 */
using System;

namespace ELRENOR
{
    [Serializable]
    public class GameQuality
    {
        public string name;
        public int antiAliasing;
        public int vSyncCount;
    }
}
