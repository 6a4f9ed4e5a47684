/*
 * A serializable game event type whose payload is one Customer instance.
 */
using System;
using ELRENOR;

namespace ALSATO
{
    [Serializable]
    public class CustomerEvent : GameEvent<Customer>
    {
    }
}
