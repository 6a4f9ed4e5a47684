/*
 * A game event that passes an int to each listener.
 */
using System;

namespace ELRENOR
{
    [Serializable]
    public class IntEvent : GameEvent<int>
    {
    }
}
