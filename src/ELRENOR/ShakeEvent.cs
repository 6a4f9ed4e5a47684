/*
 * A game event whose listeners receive one float value.
 */
using System;

namespace ELRENOR
{
    [Serializable]
    public class ShakeEvent : GameEvent<float>
    {
    }
}
