/*
 * Turns the hero's ingredient clicks into a queue of predicted compounds and advances them as the
 * hero's work on ingredient buttons finishes. OnIngredientClicked either extends the newest
 * prediction or appends a new one. OnWorkFinished works on the oldest, and ClearWorkCompound
 * removes it, releases its reservation and resets the recipes. Clicks on stations, customers,
 * cookers, products or restock buttons cancel the compound being worked, or else the newest
 * prediction, unless it is about to reach its last step. Ingredient clicks and finished work count
 * only for buttons in myButtons, and handlers listen only while the component is enabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;

namespace ALSATO
{
    public class CompoundAssembler : ELRENORMono {
        /// <summary>
        /// Template recipes: predictions receive copies of them, and ClearWorkCompound resets every
        /// entry here.
        /// </summary>
        [SerializeField] private CompoundRecipe[] recipes;

        [SerializeField, Space(6)] private IngredientButton[] myButtons;

        /// <summary>
        /// Queue of predictions: new ones are appended at the end, work is always done on index 0,
        /// and cancelling removes the last one.
        /// </summary>
        public List<PredictedCompound> predictedCompounds;
        /// <summary>
        /// The prediction being worked on, taken from the front of the queue when work finishes;
        /// null when idle.
        /// </summary>
        private PredictedCompound currentWorkCompound;
        /// <summary>
        /// Every enabled assembler, added once in OnEnable and removed in OnDisable.
        /// </summary>
        public static readonly List<CompoundAssembler> Assemblers = new List<CompoundAssembler>();
        /// <summary>
        /// Counter used only to number prediction names.
        /// </summary>
        private int debugCount;

        [CheatFunction(ELRENOR.CheatCategory.Data, true)]
        static void ShowCompoundAssemblers()
        {
            CheatMessages.Display($"{Assemblers.Count} Assemblers :", 0f);
            foreach (var assembler in Assemblers)
            {
                CheatMessages.Display(assembler.name, 20f);
            }
        }

        public override IEnumerator Init()
        {
            predictedCompounds = new List<PredictedCompound>();
            yield break;
        }

        private void OnEnable()
        {
            // Contains keeps the list free of duplicates when the component is enabled more than
            // once.
            if (!Assemblers.Contains(this)) Assemblers.Add(this);
            // Handlers are registered under this object's context, the same object later passed to
            // UnregisterFromAllEvents in OnDisable.
            using (GameEventSystem.Context(this))
            {
                EventHolder events = GameEventSystem.Events;
                events.workFinished.AddListener(OnWorkFinished);
                events.heroMistake.AddListener(OnHeroMistake);
                events.stationClicked.AddListener(OnStationClicked);
                events.stationBalloonClicked.AddListener(OnStationBalloonClicked);
                events.serviceBalloonClicked.AddListener(OnServiceBalloonClicked);
                events.ingredientClicked.AddListener(OnIngredientClicked);
                events.productClicked.AddListener(OnOtherProductButtonClicked);
                events.restockClicked.AddListener(OnRestockClicked);
                events.cookerClicked.AddListener(OnCoockerClicked);
            }
        }

        private void OnDisable()
        {
            Assemblers.Remove(this);
            GameEventSystem.UnregisterFromAllEvents(this);
        }

        private void OnHeroMistake(GameButton button)
        {
            // The Unity object test rejects anything that is not an IngredientButton; an
            // ingredient button of any assembler interrupts this one's compound, and the call does
            // nothing when none is being worked on.
            if (!(button as IngredientButton)) return;
            ClearWorkCompound(PredictedCompound.predictionCompoundStepResult.interrupted);
        }

        private bool IsForMe(IngredientButton button)
        {
            return this.myButtons.Contains(button);
        }

        public bool HeroWantsToWorkOnIngredient(IngredientButton button)
        {
            if (!button) return false;
            if (!IsForMe(button)) return false;

            return true;
        }

        private void OnStationClicked(Station arg0)
        {
            HandleUnexpetedClicks();
        }

        private void OnStationBalloonClicked(Customer arg0)
        {
            HandleUnexpetedClicks();
        }

        private void OnServiceBalloonClicked(Customer arg0)
        {
            HandleUnexpetedClicks();
        }

        private void OnCoockerClicked(CookerButton arg0)
        {
            HandleUnexpetedClicks();
        }

        private void OnOtherProductButtonClicked(ProductButton button)
        {
            HandleUnexpetedClicks();
        }

        private void OnRestockClicked(RestockButton arg0)
        {
            HandleUnexpetedClicks();
        }

        private void HandleUnexpetedClicks()
        {
            if (currentWorkCompound != null)
            {
                // A compound whose next step is its last survives the unrelated click; otherwise
                // it is interrupted and restocked.
                if (!currentWorkCompound.WillBeOnLastStep()) ClearWorkCompound(PredictedCompound.predictionCompoundStepResult.interrupted);
            }
            else
            {
                // With no work in progress, only the newest prediction is cancelled, again unless
                // it will be on its last step.
                var last = GetLastPrediction();
                if (last != null && !last.WillBeOnLastStep()) CancelLastPrediction();
            }
        }

        private PredictedCompound GetLastPrediction()
        {
            // Returning null here keeps Last() from throwing on an empty list.
            if (predictedCompounds.Count <= 0) return null;
            return predictedCompounds.Last();
        }

        private void CancelLastPrediction()
        {
            PredictedCompound predictedCompound = GetLastPrediction();
            if (predictedCompound != null)
            {
                // Restocks the predicted buttons and releases the reservation before dropping the
                // prediction from the queue.
                predictedCompound.PredictRestockButtons();
                predictedCompound.ClearReservation();
                predictedCompounds.Remove(predictedCompound);
            }
        }

        private void OnWorkFinished(GameButton myButton)
        {
            if (!(myButton as IngredientButton)) return;
            if (!IsForMe((IngredientButton)myButton)) return;
            // Work targets the oldest prediction, matching the order in which predictions were
            // queued.
            currentWorkCompound = predictedCompounds.Count > 0 ? predictedCompounds[0] : null;
            if (currentWorkCompound != null)
            {
                PredictedCompound.predictionCompoundStepResult result =
                    currentWorkCompound.WorkOnPredictedCompound((IngredientButton)myButton);
                Debug.Log("Work result = " + result);
                switch (result)
                {
                    case PredictedCompound.predictionCompoundStepResult.nextstep:
                        break;
                    case PredictedCompound.predictionCompoundStepResult.inprogress:
                        break;
                    // An unexpected ingredient raises heroMistake and drops the compound with
                    // restocking.
                    case PredictedCompound.predictionCompoundStepResult.notExpected:
                        GameEventSystem.Events.heroMistake.Invoke(myButton);
                        ClearWorkCompound(result);
                        break;
                    case PredictedCompound.predictionCompoundStepResult.completed:
                        ClearWorkCompound(result);
                        break;
                    // The compound is waiting for more ingredients; if other predictions are
                    // queued behind it, it is interrupted so the next one can be worked.
                    case PredictedCompound.predictionCompoundStepResult.awaiting:
                        if (predictedCompounds.Count > 1)
                            ClearWorkCompound(PredictedCompound.predictionCompoundStepResult.interrupted);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        private void ClearWorkCompound(PredictedCompound.predictionCompoundStepResult result)
        {
            Debug.Log(StringExtensions.InCyan("Clear work compound"));
            if (currentWorkCompound != null)
            {
                currentWorkCompound.ClearReservation();
                // Any result but completed calls RestockButtons and raises compoundCancelled, so
                // notExpected and interrupted are both announced as cancellations.
                if (result != PredictedCompound.predictionCompoundStepResult.completed)
                {
                    currentWorkCompound.RestockButtons();
                }

                predictedCompounds.Remove(currentWorkCompound);
                // Every template recipe is reset, not only the one that matched.
                foreach (var recipe in recipes)
                {
                    recipe.Reset();
                }

                currentWorkCompound = null;
                
                if(result != PredictedCompound.predictionCompoundStepResult.completed)
                {
                    GameEventSystem.Events.compoundCancelled.Invoke(this);
                }
            }
        }

        public PredictedCompound GetFirstPredictedCompound()
        {
            // The null check covers calls made before Init has created the list.
            if(predictedCompounds==null || predictedCompounds.Count==0)
            {
                return null;
            }
            return predictedCompounds[0];
        }

        protected void OnIngredientClicked(IngredientButton ingredientButton)
        {
            // Unavailable ingredients are rejected first, then buttons this assembler does not
            // own.
            if (!ingredientButton.WillBeAvailable())
            {
                Debug.Log("Wont be available");
                return;
            }

            if (!IsForMe(ingredientButton))
            {
                Debug.Log("Is not for me");
                return;
            }

            PredictedCompound predictedCompound = predictedCompounds.Count > 0 ? predictedCompounds.Last() : null;
            // The newest prediction is extended only if it will continue its recipe and expects
            // this ingredient; otherwise a new prediction starts.
            if (predictedCompound != null && predictedCompound.WillContinueRecipe() &&
                predictedCompound.WillExpectIngredient(ingredientButton))
            {
                predictedCompound.ContinueRecipePredictionWith(ingredientButton);
            }
            else
            {
                // If the single queued compound has already been worked up to its predicted step,
                // it is interrupted before the new prediction starts.
                if (IsAwaitingOnCurrentRecipe())
                    ClearWorkCompound(PredictedCompound.predictionCompoundStepResult.interrupted);
                // The new prediction gets its recipe copies, its parent and its queue slot before
                // it receives its first ingredient.
                predictedCompound = new PredictedCompound();
                predictedCompound.InitWithAcceptableRecipes(recipes.GetCopy());
                predictedCompound.parentAssembler = this;
                predictedCompounds.Add(predictedCompound);
                predictedCompound.ContinueRecipePredictionWith(ingredientButton);
                predictedCompound.name = "Prediction_" + debugCount++;
            }
        }

        public bool IsAwaitingOnCurrentRecipe()
        {
            // True only with exactly one prediction whose worked step is above zero and equal to
            // its predicted step, e.g. WorkStep 2 and predictionStep 2; WorkStep 0 means no work
            // has started yet.
            return predictedCompounds.Count == 1 && predictedCompounds[0].WorkStep() > 0 &&
                   predictedCompounds[0].WorkStep() == predictedCompounds[0].predictionStep;
        }

        public bool CanLoot(Product product)
        {
            if (!product) return false;


            if (GetRecipeThatLoots(product) != null) return true;

            return false;
        }

        protected CompoundRecipe GetRecipeThatLoots(Product product)
        {
            if (!product) return null;
            // Scans from the end, so when several recipes loot the same product, the last one in
            // the array is returned.
            for (var i = recipes.Length; --i >= 0;)
            {
                if (recipes[i].lootResult.product == product) return recipes[i];
            }

            return null;
        }

        public List<IngredientButton> GetRequiredIngredientButtonsToLoot(Product product)
        {
            // Returns an empty list, never null, when no recipe loots the product, a null product
            // included; otherwise it lists the buttons in step order, duplicates kept.
            var results = new List<IngredientButton>();
            CompoundRecipe recipe = GetRecipeThatLoots(product);
            if (recipe == null) return results;
            foreach (var step in recipe.steps)
            {
                results.Add(step.button);
            }

            return results;
        }

        public Product GetLootProductOf(IngredientButton ingredient)
        {
            // Scans from the first recipe, so a button used by several recipes yields the earliest
            // recipe's product, the opposite order to GetRecipeThatLoots.
            for (var i = 0; i < recipes.Length; i++)
            {
                foreach (var step in recipes[i].steps)
                {
                    if (step.button == ingredient) return recipes[i].lootResult.product;
                }
            }

            return null;
        }
    }
}
