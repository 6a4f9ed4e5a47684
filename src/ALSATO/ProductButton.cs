/*
 * A button that gives a product. A click reserves a tray slot for the product and sends the hero, whose work puts
 * the product into the inventory; when the work cannot give it, the reservation is given back.
 */
using System.Collections.Generic;
using ELRENOR;

namespace ALSATO
{
    public class ProductButton : ItemButtonWithResult
    {
        public LootObject loot = new LootObject();

        readonly Queue<Inventory.ProductReservation> reservations = new Queue<Inventory.ProductReservation>();

        public override ServiceResult result => loot;

        protected override void OnEnable()
        {
            reservations.Clear();
            base.OnEnable();
        }

        public override void OnClicked()
        {
            if (!IsAvailable()) return;

            base.OnClicked();
            GameEventSystem.Events.productClicked.Invoke(this);

            if (!CanHeroWorkOnButton(Hero.Instance))
            {
                if (!loot.CanExecute()) GameEventSystem.Events.inventoryFull.Invoke(loot.product);
                return;
            }
            var reservation = new Inventory.ProductReservation(loot.product);
            if (Hero.Instance.Inventory.ReserveSlot(reservation)) reservations.Enqueue(reservation);
        }

        protected override void OnWorkFinished(GameButton button)
        {
            if (button != this) return;
            Inventory.ProductReservation reservation = reservations.Count > 0 ? reservations.Dequeue() : null;
            if (reservation != null && !(IsAvailable() && loot.CanExecute()))
            {
                Hero.Instance.Inventory.CancelReservation(reservation);
            }
            base.OnWorkFinished(button);
        }
    }
}
