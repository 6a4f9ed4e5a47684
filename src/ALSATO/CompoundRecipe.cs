/*
 * A compound product's recipe: the ingredient buttons to work on, in order, and the loot they make.
 */
using System;
using System.Collections.Generic;

namespace ALSATO
{
    [Serializable]
    public class CompoundRecipe
    {
        [Serializable]
        public class Step
        {
            public IngredientButton button;
        }

        public List<Step> steps = new List<Step>();
        public LootObject lootResult = new LootObject();

        // Clears what the last completion left on the loot.
        public void Reset()
        {
            lootResult.parentButton = null;
        }
    }
}
