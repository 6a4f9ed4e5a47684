using System;
using ELRENOR;

namespace ALSATO
{
    [Serializable]
    public class LootEvent : GameEvent<LootObject>
    {
    }

    [Serializable]
    public class LootToInventoryEvent : GameEvent<LootAndInventorySlot>
    {
    }
}
