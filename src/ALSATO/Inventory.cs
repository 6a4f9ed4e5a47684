/*
 * The hero's inventory, drawn by the tray: an ordered list of GetCapacity() slots of which the first GetSize() are
 * usable. Full and reserved slots stay first: an emptied slot moves to the end, as its tray item does. A slot is
 * reserved for a product on its way (its preview), then filled when the loot arrives. A product given to a
 * customer (inventoryProductConsumed) leaves its slot.
 */
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;

namespace ALSATO
{
    public class Inventory
    {
        /// <summary>
        /// A slot reserved for a product holds that product as its preview, so it is neither empty
        /// nor full; IsFull is true only for a product without a reservation.
        /// </summary>
        public class Slot
        {
            readonly Inventory inventory;
            internal Product product;
            internal ProductReservation reservation;

            internal Slot(Inventory inventory)
            {
                this.inventory = inventory;
            }

            public bool IsEmpty() => product == null;

            public bool IsReserved() => reservation != null;

            public bool IsFull() => product != null && reservation == null;

            /// <summary>
            /// Unity's object test gives null for a missing or destroyed product; full slots also
            /// return their product's sprite.
            /// </summary>
            public Sprite GetPreviewSprite() => product ? product.sprite : null;

            public void Empty(bool withAnimation) => inventory.EmptySlot(this, withAnimation);
        }

        /// <summary>
        /// The reservation's slot is set by ReserveSlot and still points there after Add fills the
        /// slot, which is why the slot's own reservation is compared before any change or cancel.
        /// </summary>
        public class ProductReservation
        {
            internal Product product;
            internal Slot slot;

            public ProductReservation(Product product)
            {
                this.product = product;
            }
        }

        /// <summary>
        /// The first size entries are the usable slots; EmptySlot moves each emptied slot to the
        /// very end of this list.
        /// </summary>
        readonly List<Slot> slots = new List<Slot>();
        readonly int size;

        public Inventory(int size, int capacity)
        {
            this.size = size;
            // The slot count is the larger of size and capacity: size 3 and capacity 5 give 5
            // slots, of which FindSlot searches only the first 3.
            for (int i = Mathf.Max(size, capacity); i > 0; i--)
            {
                slots.Add(new Slot(this));
            }
            // Registered with this inventory as owner, so OnProductConsumed can remove it once the
            // inventory is no longer the hero's.
            GameEventSystem.Events.inventoryProductConsumed.AddListener(OnProductConsumed, this);
            GameEventSystem.Events.inventoryCreated.Invoke(this);
        }

        public int GetSize() => size;

        public int GetCapacity() => slots.Count;

        public Slot GetSlotAt(int index) => slots[index];

        /// <summary>
        /// Only unreserved slots count, so a preview does not make the inventory contain its
        /// product; a null product gives false.
        /// </summary>
        public bool Contains(Product product) => product && FindSlot(product, false) != null;

        public bool ContainsProduct(Product product) => Contains(product);

        // A slot reserved for the product, or an empty one.
        public bool CanAdd(Product product) => FindSlot(product, true) != null || FindSlot(null, false) != null;

        public bool ReserveSlot(ProductReservation reservation)
        {
            // The first empty, unreserved usable slot is taken and shows the reserved product as
            // its preview.
            Slot slot = FindSlot(null, false);
            if (slot == null)
            {
                GameEventSystem.Events.inventoryFull.Invoke(reservation.product);
                return false;
            }
            slot.product = reservation.product;
            slot.reservation = reservation;
            reservation.slot = slot;
            GameEventSystem.Events.slotReservedInInventory.Invoke(slot);
            return true;
        }

        public void ChangeReservation(ProductReservation reservation, Product product)
        {
            if (reservation.product == product) return;
            reservation.product = product;
            // Before placement, or once the loot has filled the slot, only the reservation's
            // product changes.
            if (reservation.slot == null || reservation.slot.reservation != reservation) return;
            reservation.slot.product = product;
            GameEventSystem.Events.slotPreviewChanged.Invoke(reservation.slot);
        }

        // Frees the reserved slot unless the loot has filled it.
        public void CancelReservation(ProductReservation reservation)
        {
            if (reservation.slot != null && reservation.slot.reservation == reservation)
            {
                EmptySlot(reservation.slot, false);
            }
        }

        public Slot Add(LootObject loot)
        {
            // A slot reserved for the same product wins over an empty one; with two such
            // reservations the lower slot is filled first, whichever reservation the loot belongs
            // to.
            Slot slot = FindSlot(loot.product, true) ?? FindSlot(null, false);
            if (slot == null)
            {
                GameEventSystem.Events.inventoryFull.Invoke(loot.product);
                return null;
            }
            slot.product = loot.product;
            // Clearing the reservation turns the preview into a full slot.
            slot.reservation = null;
            GameEventSystem.Events.productAddedToInventory.Invoke(slot);
            GameEventSystem.Events.lootToInventory.Invoke(new LootAndInventorySlot { loot = loot, slot = slot });
            return slot;
        }

        Slot FindSlot(Product product, bool reserved)
        {
            // Searching from index 0 returns the lowest matching usable slot.
            for (int i = 0; i < size; i++)
            {
                if (slots[i].product == product && slots[i].IsReserved() == reserved) return slots[i];
            }
            return null;
        }

        void EmptySlot(Slot slot, bool withAnimation)
        {
            // Also returns for a reserved slot whose preview product was changed to null.
            if (slot.IsEmpty()) return;
            slot.product = null;
            slot.reservation = null;
            // The slot goes to the end of all slots, not of the usable ones: with size 3 and slots
            // A B C D E, emptying A gives B C D E A, so D enters the usable range.
            slots.Remove(slot);
            slots.Add(slot);
            EventHolder events = GameEventSystem.Events;
            (withAnimation ? events.productRemovedFromInventoryWithAnimation : events.productRemovedFromInventory).Invoke(slot);
        }

        void OnProductConsumed(Product product)
        {
            // Once there is no hero or the hero has another inventory, this one stops listening at
            // the next consumption.
            if (!Hero.Instance || Hero.Instance.Inventory != this)
            {
                GameEventSystem.UnregisterFromAllEvents(this);
                return;
            }
            // Only the first full slot holding the product is emptied, one per event; previews are
            // kept.
            Slot slot = FindSlot(product, false);
            if (slot != null) EmptySlot(slot, false);
        }
    }
}
