/*
 * A serializable game event type that carries a Customer value.
 */
using System;
using ELRENOR;

namespace ALSATO
{
    [Serializable]
    public class DeliveryEvent : GameEvent<Customer>
    {
    }
}
