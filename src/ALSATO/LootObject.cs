/*
 * A product given to the hero: it goes into the hero's inventory, in a slot reserved for it or else the first empty
 * one, and flies to the tray from its parent button.
 */
using System;
using ELRENOR;
using UnityEngine;

namespace ALSATO
{
    [Serializable]
    public class LootObject : ServiceResult
    {
        public enum eLootOrigin
        {
            productButton,
            compound
        }

        public Product product;
        [HideInInspector] public eLootOrigin origin;
        [HideInInspector] public GameButton parentButton;

        public override bool CanExecute()
        {
            return Hero.Instance.Inventory.CanAdd(product);
        }

        public override void Execute()
        {
            if (Hero.Instance.Inventory.Add(this) != null)
            {
                GameEventSystem.Events.loot.Invoke(this);
            }
        }
    }
}
