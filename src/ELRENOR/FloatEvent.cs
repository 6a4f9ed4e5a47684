/*
 * A game event that passes a float to each listener.
 */
using System;

namespace ELRENOR
{
    [Serializable]
    public class FloatEvent : GameEvent<float>
    {
    }
}
