/*
 * A GameEvent subclass whose payload is a string, marked serializable.
 */
using System;

namespace ELRENOR
{
    [Serializable]
    public class StringEvent : GameEvent<string>
    {
    }
}
