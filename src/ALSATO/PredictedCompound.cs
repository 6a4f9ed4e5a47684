/*
 * One compound product in the making at a CompoundAssembler. Clicks predict it: each clicked ingredient narrows the
 * acceptable recipes, counts against that ingredient's stock and sets the preview of the tray slot reserved for the
 * product. The hero's work then follows: each worked ingredient is consumed, and the last one loots the recipe's
 * product into the reserved slot. A cancelled compound gives back its ingredients (RestockButtons) and its slot.
 */
using System.Collections.Generic;
using ELRENOR;

namespace ALSATO
{
    public class PredictedCompound
    {
        public enum predictionCompoundStepResult
        {
            nextstep,
            inprogress,
            notExpected,
            completed,
            awaiting,
            interrupted
        }

        public CompoundAssembler parentAssembler;
        public string name;
        // Ingredients clicked so far.
        public int predictionStep;

        // Ingredients worked so far.
        int workStep;
        List<CompoundRecipe> recipes = new List<CompoundRecipe>();
        readonly List<IngredientButton> predicted = new List<IngredientButton>();
        readonly List<IngredientButton> consumed = new List<IngredientButton>();
        Inventory.ProductReservation reservation;

        public int WorkStep() => workStep;

        public void InitWithAcceptableRecipes(IEnumerable<CompoundRecipe> acceptableRecipes)
        {
            recipes = new List<CompoundRecipe>(acceptableRecipes);
        }

        static bool Expects(CompoundRecipe recipe, int step, IngredientButton button)
        {
            return recipe.steps.Count > step && recipe.steps[step].button == button;
        }

        public bool WillContinueRecipe() => recipes.Exists(r => r.steps.Count > predictionStep);

        public bool WillExpectIngredient(IngredientButton button) => recipes.Exists(r => Expects(r, predictionStep, button));

        // Every step is predicted: the hero's pending work will complete it.
        public bool WillBeOnLastStep() => recipes.Exists(r => r.steps.Count == predictionStep);

        public void ContinueRecipePredictionWith(IngredientButton button)
        {
            recipes.RemoveAll(r => !Expects(r, predictionStep, button));
            predicted.Add(button);
            button.PredictUse(1);
            EventHolder events = GameEventSystem.Events;
            if (predictionStep++ == 0) events.compoundStarting.Invoke(parentAssembler);
            events.compoundStep.Invoke(parentAssembler);
            if (recipes.Count == 0) return;

            Product product = recipes[0].lootResult.product;
            if (reservation == null)
            {
                reservation = new Inventory.ProductReservation(product);
                Hero.Instance.Inventory.ReserveSlot(reservation);
            }
            else
            {
                Hero.Instance.Inventory.ChangeReservation(reservation, product);
            }
        }

        public predictionCompoundStepResult WorkOnPredictedCompound(IngredientButton button)
        {
            if (predicted.Remove(button)) button.PredictUse(-1);
            if (!recipes.Exists(r => Expects(r, workStep, button))) return predictionCompoundStepResult.notExpected;

            button.ConsumeItem();
            consumed.Add(button);
            EventHolder events = GameEventSystem.Events;
            if (workStep++ == 0) events.compoundFirstStep.Invoke(parentAssembler);
            events.compoundStepFinished.Invoke(parentAssembler);

            CompoundRecipe recipe = recipes.Find(r => r.steps.Count == workStep);
            if (recipe == null)
            {
                return workStep < predictionStep ? predictionCompoundStepResult.nextstep : predictionCompoundStepResult.awaiting;
            }

            LootObject loot = recipe.lootResult;
            loot.parentButton = button;
            loot.origin = LootObject.eLootOrigin.compound;
            if (reservation != null) Hero.Instance.Inventory.ChangeReservation(reservation, loot.product);
            loot.Execute();
            return predictionCompoundStepResult.completed;
        }

        public void ClearReservation()
        {
            if (reservation != null) Hero.Instance.Inventory.CancelReservation(reservation);
            reservation = null;
        }

        // Gives back the ingredients consumed, and those predicted but not worked yet.
        public void RestockButtons()
        {
            foreach (IngredientButton button in consumed)
            {
                if (button.hasStock) button.CurrentQuantity++;
            }
            consumed.Clear();
            PredictRestockButtons();
        }

        // Gives back the ingredients predicted but not worked yet.
        public void PredictRestockButtons()
        {
            foreach (IngredientButton button in predicted)
            {
                button.PredictUse(-1);
            }
            predicted.Clear();
        }
    }
}
