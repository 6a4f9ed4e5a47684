/*
 * Refills item buttons to their initial quantity. Each refilled button gets a restock ghost and a restock count;
 * then the restock itself is announced.
 */
using System;
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;

namespace ALSATO
{
    [Serializable]
    public class Restock : ServiceResult
    {
        public List<ItemButton> itemButtons = new List<ItemButton>();
        [HideInInspector] public GameButton parentButton;

        public override bool CanExecute()
        {
            return true;
        }

        public override void Execute()
        {
            EventHolder events = GameEventSystem.Events;
            foreach (ItemButton button in itemButtons)
            {
                int count = button.initialQuantity - button.CurrentQuantity;
                if (!button.hasStock || count <= 0 || !button.gameObject.activeInHierarchy) continue;

                button.CurrentQuantity = button.initialQuantity;
                events.restockGhostCreated.Invoke(button);
                events.restockCount.Invoke(new ItemButtonRestock { button = button, count = count });
            }
            events.restock.Invoke(this);
        }
    }
}
