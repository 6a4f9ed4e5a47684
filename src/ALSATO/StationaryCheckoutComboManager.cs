/*
 * Tracks consecutive stationary checkouts across levels and announces a combo once the streak
 * reaches checkoutComboStartsOnClient from GameParameters. Any balloon, objective or product
 * click, or a new customer interaction, breaks the streak, and each loaded level starts from zero.
 */
using ELRENOR;

namespace ALSATO
{
    public class StationaryCheckoutComboManager : ELRENORMono
    {
        int checkoutStreak = 0;
        /// <summary>
        /// Consecutive checkouts of golden-mood customers; a non-golden checkout resets it while
        /// checkoutStreak keeps counting.
        /// </summary>
        int goldenCheckoutStreak = 0;


        #region Unity

        private void OnEnable()
        {
            // The manager survives scene loads, so the levelLoaded listener is what clears the
            // counts between levels.
            DontDestroyOnLoad(gameObject);

            // Listeners are registered with this as owner so UnregisterFromAllEvents in OnDisable
            // removes them all.
            GameEventSystem.Events.customerStationaryCheckout.AddListener(OnStationaryCheckout,this);
            GameEventSystem.Events.levelLoaded.AddListener(OnLevelLoaded, this);

            GameEventSystem.Events.serviceBalloonClicked.AddListener(OnServiceBalloonClicked, this);
            GameEventSystem.Events.objectiveClicked.AddListener(OnObjectiveClicked, this);
            GameEventSystem.Events.productClicked.AddListener(OnProductClicked, this);
            GameEventSystem.Events.heroStartedCustomerInteraction.AddListener(OnHeroStartedCustomerInteraction, this);
            
            
        }

        private void OnDisable()
        {
            GameEventSystem.UnregisterFromAllEvents(this);
        }

        void Reset()
        {
            checkoutStreak = 0;
            goldenCheckoutStreak = 0;
        }
        
        private void OnLevelLoaded(Level arg0)
        {
            Reset();
        }

        #endregion

        /// <summary>
        /// Same effect as Reset: both counters return to zero.
        /// </summary>
        void Interrupt()
        {
            checkoutStreak = 0;
            goldenCheckoutStreak = 0;
        }

        private void OnHeroStartedCustomerInteraction(Customer arg0)
        {
            Interrupt();
        }

        private void OnProductClicked(ProductButton arg0)
        {
            Interrupt();
        }

        private void OnObjectiveClicked(BaseObjective arg0)
        {
            Interrupt();
        }

        private void OnServiceBalloonClicked(Customer arg0)
        {
            Interrupt();
        }

        void OnStationaryCheckout(Customer customer)
        {

            if (customer.mood.IsGolden()) { goldenCheckoutStreak += 1; }
            else { goldenCheckoutStreak = 0; }

            checkoutStreak += 1;

            // Fires on every checkout from the threshold on: with a threshold of 3, the third
            // checkout sends a streak of 3 and the fourth a streak of 4.
            if(checkoutStreak >= ScriptableObjectSingleton<GameParameters>.Instance.checkoutComboStartsOnClient)
            {
                var data = new StationaryCheckoutData
                {
                    customer = customer,
                    checkoutStreak = this.checkoutStreak,
                    goldenCheckoutStreak = this.goldenCheckoutStreak,
                };
                
                GameEventSystem.Events.stationaryCheckoutComboEvent.Invoke(data);
            }

        }
    }
}
