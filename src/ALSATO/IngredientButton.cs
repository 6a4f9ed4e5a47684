/*
 * An ingredient of compound products. A click, while an item is left for it, tells the compound assemblers, which
 * predict the recipe; predicted uses count against the stock until the hero's work consumes them.
 */
using ELRENOR;
using UnityEngine;

namespace ALSATO
{
    public class IngredientButton : ItemButton
    {
        int predictedUses;

        protected override void OnEnable()
        {
            predictedUses = 0;
            base.OnEnable();
        }

        public bool WillBeAvailable()
        {
            return !hasStock || CurrentQuantity - predictedUses > 0;
        }

        public void PredictUse(int count)
        {
            predictedUses = Mathf.Max(0, predictedUses + count);
        }

        public override void OnClicked()
        {
            if (!WillBeAvailable()) return;

            base.OnClicked();
            GameEventSystem.Events.ingredientClicked.Invoke(this);
        }
    }
}
