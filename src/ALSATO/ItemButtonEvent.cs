/*
 * A serializable game event whose payload is an ItemButton.
 */
using System;
using ELRENOR;

namespace ALSATO
{
    [Serializable]
    public class ItemButtonEvent : GameEvent<ItemButton>
    {
    }
}
