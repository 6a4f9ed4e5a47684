/*
 * A game event carrying a BaseGesture, as a concrete serializable type.
 */
using System;
using ELRENOR;

namespace ALSATO
{
    [Serializable]
    public class GestureEvent : GameEvent<BaseGesture>
    {
    }
}
