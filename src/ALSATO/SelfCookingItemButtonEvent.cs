/*
 * A serializable game event whose listeners receive a SelfCookingItemButton.
 */
using System;
using ELRENOR;

namespace ALSATO
{
    [Serializable]
    public class SelfCookingItemButtonEvent : GameEvent<SelfCookingItemButton>
    {
    }
}
