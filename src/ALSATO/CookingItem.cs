/*
 * An item put into a cooker: executing it sends it to the self-cooking buttons (cookingItemReady), which cook it
 * into their product; a button that cannot take it counts a mistake.
 */
using System;
using ELRENOR;

namespace ALSATO
{
    [Serializable]
    public class CookingItem : LootObject
    {
        public override bool CanExecute()
        {
            return true;
        }

        public override void Execute()
        {
            GameEventSystem.Events.cookingItemReady.Invoke(this);
        }
    }
}
