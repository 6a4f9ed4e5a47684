/*
 * A serializable game event whose payload is an IntAndCustomer value.
 */
using System;
using ELRENOR;

namespace ALSATO
{
    [Serializable]
    public class IntAndCustomerEvent : GameEvent<IntAndCustomer>
    {
    }
}
