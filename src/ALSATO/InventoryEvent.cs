/*
 * A serializable game event whose payload is an Inventory.
 */
using System;
using ELRENOR;

namespace ALSATO
{
    [Serializable]
    public class InventoryEvent : GameEvent<Inventory>
    {
    }
}
