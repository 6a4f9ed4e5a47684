/*
 * A serializable game event type carrying a customer's CustomerParameters as payload.
 */
using System;
using ELRENOR;

namespace ALSATO
{
    [Serializable]
    public class CustomerSpawnEvent : GameEvent<CustomerParameters>
    {
    }
}
