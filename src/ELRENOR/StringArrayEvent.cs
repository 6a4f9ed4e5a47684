/*
 * A GameEvent subclass whose payload is a string array, marked serializable.
 */
using System;

namespace ELRENOR
{
    [Serializable]
    public class StringArrayEvent : GameEvent<string[]>
    {
    }
}
