/*
 * A serializable game event whose listeners receive the Restock concerned.
 */
using System;
using ELRENOR;

namespace ALSATO
{
    [Serializable]
    public class RestockEvent : GameEvent<Restock>
    {
    }
}
