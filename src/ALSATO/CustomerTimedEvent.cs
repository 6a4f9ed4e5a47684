/*
 * A serializable game event type that carries a CustomerAndAnimation value.
 */
using System;
using ELRENOR;

namespace ALSATO
{
    [Serializable]
    public class CustomerTimedEvent : GameEvent<CustomerAndAnimation>
    {
    }
}
