/*
 * A game event that passes a bool to each listener.
 */
using System;

namespace ELRENOR
{
    [Serializable]
    public class BoolEvent : GameEvent<bool>
    {
    }
}
