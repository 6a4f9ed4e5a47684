/*
 * Pairs a loot object with an inventory slot so both travel as one value.
 */
namespace ALSATO
{
    public struct LootAndInventorySlot
    {
        public LootObject loot;
        public Inventory.Slot slot;
    }
}
