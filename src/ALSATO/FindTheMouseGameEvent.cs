/*
 * A serializable game event type that carries a FindTheMouseGame value.
 */
using System;
using ELRENOR;

namespace ALSATO
{
    [Serializable]
    public class FindTheMouseGameEvent : GameEvent<FindTheMouseGame>
    {
    }
}
