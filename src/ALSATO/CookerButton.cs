/*
 * A cooker: the hero's work on it sends its cooking item to the self-cooking buttons (see CookingItem).
 */
using ELRENOR;

namespace ALSATO
{
    public class CookerButton : ItemButtonWithResult
    {
        public CookingItem cookingItem = new CookingItem();

        public override ServiceResult result => cookingItem;

        public override void OnClicked()
        {
            if (!IsAvailable()) return;

            base.OnClicked();
            GameEventSystem.Events.cookerClicked.Invoke(this);
        }
    }
}
