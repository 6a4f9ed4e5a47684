/*
 * A serializable game event whose payload is an ItemButtonRestock.
 */
using System;
using ELRENOR;

namespace ALSATO
{
    [Serializable]
    public class ItemButtonRestockEvent : GameEvent<ItemButtonRestock>
    {
    }
}
