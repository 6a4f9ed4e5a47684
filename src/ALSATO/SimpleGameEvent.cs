/*
 * A serializable game event whose listeners receive the SimpleGame concerned.
 */
using System;
using ELRENOR;

namespace ALSATO
{
    [Serializable]
    public class SimpleGameEvent : GameEvent<SimpleGame>
    {
    }
}
