/*
 * Pairs an item button with the number of items to restock.
 */
namespace ALSATO
{
    public struct ItemButtonRestock
    {
        public ItemButton button;
        public int count;
    }
}
