/*
 * A serializable game event whose payload is an inventory slot.
 */
using System;
using ELRENOR;

namespace ALSATO
{
    [Serializable]
    public class InventorySlotEvent : GameEvent<Inventory.Slot>
    {
    }
}
