/*
 * A button holding a stock of items (unlimited when hasStock is off), refilled to initialQuantity by a restock.
 * Consuming an item raises consumeItem, and lastItemConsumed once none is left; a Stock counter, if any, shows the
 * quantity. The hero works on it only while an item is left.
 */
using ALSATO.StateParams;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;

namespace ALSATO
{
    public class ItemButton : GameButton
    {
        public bool hasStock;
        public int initialQuantity;
        [SerializeField] protected Stock stock;

        int currentQuantity;

        public int CurrentQuantity
        {
            get => currentQuantity;
            set
            {
                currentQuantity = value;
                if (stock && hasStock) stock.SetQuantity(value);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (stock) stock.gameObject.SetActive(hasStock);
            CurrentQuantity = initialQuantity;
        }

        public virtual bool IsAvailable()
        {
            return !hasStock || CurrentQuantity > 0;
        }

        public virtual void ConsumeItem()
        {
            if (hasStock && CurrentQuantity > 0) CurrentQuantity--;
            GameEventSystem.Events.consumeItem.Invoke(this);
            if (!IsAvailable()) GameEventSystem.Events.lastItemConsumed.Invoke(this);
        }

        public override bool CanHeroWorkOnButton(Hero hero)
        {
            return IsAvailable() && base.CanHeroWorkOnButton(hero);
        }

        public override BaseParam[] CreateStateParams()
        {
            return new BaseParam[] { new WorkStateParam<ItemButton>(this) { timedAnimation = workAnimation } };
        }
    }
}
