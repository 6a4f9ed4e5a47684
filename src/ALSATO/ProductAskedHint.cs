/*
 * Points at the button the player needs next to serve a product order. For the lowest-mood
 * customer waiting with a product request, that is either the product button giving that product
 * or the next ingredient button of an assembler that can build it. The target is recomputed into
 * cachedButton when an order changes, a customer asks for service or an ingredient's work
 * finishes. When the target changes, the hint is hidden and its timer restarts. The hint shows
 * once level time reaches the last activity time plus the configured delay.
 */
using System.Collections.Generic;
using System.Linq;
using ELRENOR;
using ALSATO.LevelScheduling;

namespace ALSATO
{
    public class ProductAskedHint : GameHint
    {
        public const int defaultPriority = 80;
        protected List<Customer> customersAskingForProduct = new List<Customer>();
        protected List<ProductButton> productButtons = new List<ProductButton>();
        protected List<CompoundAssembler> compoundAssemblers = new List<CompoundAssembler>();

        protected List<IngredientButton> ingredientsForAskedProduct;
        protected Customer helpedCustomer = null;

        protected int currentIngredientForAskedProduct = 0;
        protected int customerRequestTime = 0;
        protected int lastTimePlayerWasActive = 0;

        protected System.Type askForServiceType = typeof(States.AskForServiceState);
        private GameButton cachedButton = null;
        public override int Priority => defaultPriority;

        protected override int showHintAtLevelTime
        {
            // Example: a target that changed at level time 20000 with a delay of 5000 gives a
            // threshold of 25000.
            get => lastTimePlayerWasActive + ScriptableObjectSingleton<GameParameters>.Instance.productAskedHintAppearanceDelay;
        }

        protected override void Init(EventHolder events)
        {
            events.startOfShift.AddListener(callback: OnStartOfShift);
            events.moodDecreased.AddListener(callback: OnCustomerMoodDecreased);
            events.gameButtonClicked.AddListener(callback: OnGameButtonClicked);
            events.workFinished.AddListener(callback: OnWorkfinished);
            events.customerSelected.AddListener(callback: OnCustomerSelected);
            events.customerDeselected.AddListener(callback: OnCustomerDeselected);
            events.onCustomerOrderChanged.AddListener(callback: OnCustomerActionChange);
            events.customerAskService.AddListener(callback: OnCustomerActionChange);
        }

        protected void OnStartOfShift(Level level)
        {
            helpedCustomer = null;
            currentIngredientForAskedProduct = 0;
            // The button and assembler lists are filled from the scene at each shift start, and
            // FindGameButtonHint searches only these lists.
            productButtons.AddRange(collection: UnityEngine.Object.FindObjectsOfType<ProductButton>());
            compoundAssemblers.AddRange(collection: UnityEngine.Object.FindObjectsOfType<CompoundAssembler>());
        }

        protected void OnCustomerMoodDecreased(Customer customer)
        {
            // Only the death of the customer being helped hides the hint here.
            if (customer.mood.IsDead() && customer == helpedCustomer)
            {
                helpedCustomer = null;
                HintManager.Instance.RequestHideHint(gameHint: this);
            }
        }

        protected void OnWorkfinished(GameButton gameButton)
        {
            // After an ingredient's work finishes, the assembler's prediction step may have moved
            // on, so the cache is refreshed to point at the next ingredient. This waits until an
            // assembler path has been computed at least once.
            if (gameButton is IngredientButton && ingredientsForAskedProduct != null)
            {
                RefreshCache();
            }
        }

        protected void OnGameButtonClicked(GameButton gameButton)
        {
            if (!gameButton)
                return;

            // Clicking the hinted button hides the hint and drops the target until the next
            // refresh recomputes it.
            if (gameButton == cachedButton)
            {
                HintManager.Instance.RequestHideHint(gameHint: this);
                cachedButton = null;
            }
        }

        protected void OnCustomerDeselected(Customer customer)
        {
            if (!customer)
                return;

            helpedCustomer = null;
            customerRequestTime = 0;
        }

        protected void OnCustomerSelected(Customer customer)
        {
            if (!customer)
                return;

            // Selecting a customer counts as player activity: it restarts the delay and hides any
            // shown hint.
            helpedCustomer = customer;
            ResetLastTimePlayerWasActive();
            customerRequestTime = LevelScheduler.LevelTime;
        }

        private void OnCustomerActionChange(Customer arg0)
        {
            RefreshCache();
        }

        private void RefreshCache()
        {
            // The old target is kept for comparison, so only a real change hides the hint and
            // restarts the delay; an unchanged target keeps its timer and stays shown.
            GameButton oldCache = cachedButton;
            RefreshCustomersAskingForProduct();

            if (customersAskingForProduct.Count > 0)
            {
                cachedButton = FindGameButtonHint();
                if (cachedButton != oldCache)
                {
                    HintManager.Instance.RequestHideHint(gameHint: this);
                    lastTimePlayerWasActive = LevelScheduler.LevelTime;
                }
            }
            else
            {
                // With nobody waiting, the timer and target are cleared and the hint is hidden.
                lastTimePlayerWasActive = 0;
                cachedButton = null;
                HintManager.Instance.RequestHideHint(gameHint: this);
            }
        }

        protected void RefreshCustomersAskingForProduct()
        {
            customersAskingForProduct.Clear();
            if (CustomerSpawner.Instance)
            {
                var activeCustomers = CustomerSpawner.Instance.activeCustomers;
                for (int i = activeCustomers.Count; --i >= 0;)
                {
                    // A customer counts when in the ask-for-service state with a product request,
                    // unless the hero is at that customer's station and the hero's character has
                    // work set.
                    if (activeCustomers[index: i].GetCurrentStateType() == askForServiceType &&
                        activeCustomers[index: i].currentOrder.service is ProductRequest)
                    {
                        if (Hero.Instance.currentStation != activeCustomers[index: i].currentStation || !Hero.Instance.Character.work)
                        {
                            customersAskingForProduct.Add(item: activeCustomers[index: i]);
                        }
                    }
                }
            }
        }

        protected void ResetLastTimePlayerWasActive()
        {
            lastTimePlayerWasActive = LevelScheduler.LevelTime;
            // The flag is cleared directly as well as through RequestHideHint, because that call
            // only reaches this hint when it is HintManager's current one.
            showingHint = false;
            HintManager.Instance.RequestHideHint(gameHint: this);
        }

        public override GameButton GetGameButtonHint()
        {
            return cachedButton;
        }

        public GameButton FindGameButtonHint()
        {
            // Search order: the lowest-mood customer first; no hint if the hero already carries
            // the product; then a product button giving it; then an assembler that can loot it,
            // with each list scanned from the end.
            Customer lowestMoodCustomer = GetLowestMoodCustomer(customers: customersAskingForProduct);
            if (lowestMoodCustomer == null)
            {
                return null;
            }

            Product product = (lowestMoodCustomer.currentOrder.service as ProductRequest).product;
            if (product == null)
            {
                return null;
            }

            if (Hero.Instance.Inventory.Contains(product))
            {
                // Hero already has this product, no hint required.
                return null;
            }

            for (int i = productButtons.Count; --i >= 0 ;)
            {
                if (productButtons[index: i].loot.product == product)
                {
                    return productButtons[index: i];
                }
            }

            for (int i = compoundAssemblers.Count; --i >= 0 ;)
            {
                if (compoundAssemblers[index: i].CanLoot(product: product))
                {
                    ingredientsForAskedProduct = compoundAssemblers[index: i].GetRequiredIngredientButtonsToLoot(product: product);
                    // The first predicted compound's step picks which ingredient to hint, and with
                    // no prediction the first one is used. Example: ingredients A, B, C with step
                    // 1 hint B, while step 3 is past the end and gives no hint.
                    if (compoundAssemblers[index: i].GetFirstPredictedCompound() != null)
                    {
                        currentIngredientForAskedProduct = compoundAssemblers[index: i].GetFirstPredictedCompound().predictionStep;
                    }
                    else
                    {
                        currentIngredientForAskedProduct = 0;
                    }

                    if (currentIngredientForAskedProduct > ingredientsForAskedProduct.Count - 1)
                    {
                        return null;                    
                    }

                    return ingredientsForAskedProduct[currentIngredientForAskedProduct];
                }
            }

            return null;
        }

        protected Customer GetLowestMoodCustomer(List<Customer> customers)
        {
            Customer lowestMoodCustomer = null;
            for (int i = customers.Count; --i >= 0;)
            {
                // The first customer examined becomes the candidate whatever its mood; later ones
                // replace it only when alive and lower. Example: moods 40, 20 and 60 at indices 0
                // to 2 are scanned as 60, 20, 40 and return the customer with 20.
                if (lowestMoodCustomer == null || (!customers[index: i].mood.IsDead() && customers[index: i].mood.GetCurrentMood() < lowestMoodCustomer.mood.GetCurrentMood()))
                {
                    lowestMoodCustomer = customers[index: i];
                }
            }

            return lowestMoodCustomer;
        }

        public override bool WantToShowHint()
        {
            return cachedButton != null;
        }

        public override string GetStatusString()
        {
            return "Cached button = " + cachedButton + " -- Customers asking =" + customersAskingForProduct.Count();
        }
    }
}
