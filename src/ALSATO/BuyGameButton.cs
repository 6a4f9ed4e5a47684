/*
 * Shows a purchase button that opens the paywall and removes itself once its content is unlocked.
 * Listeners are added in OnEnable and all removed in OnDisable; after the paywall closes, the
 * button checks either its assigned level or the whole game.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;

namespace ALSATO
{
    public class BuyGameButton : ELRENORMono
    {
        [System.Serializable]
        public enum eButtonType { buy, subscribe }
        
        [SerializeField] eButtonType buttonType;
        [SerializeField] Button button;

        // Store level info after popup closed
        public Level level { get; set; }

        void OnEnable()
        {
            // Ignore game no more locked
            if (IAPManager.IsGameUnlocked)
            {
                Destroy(gameObject);
                return;
            }

            // Listen to popup events
            using (GameEventSystem.Context(this))
            {
                GameEventSystem.Events.OnPaywallClosed.AddListener(OnPaywallClosed);
            }

            // Init button
            button.onClick.AddListener(OnBuy);

        }

        void OnBuy()
        {
            // The close callback ignores the result; removal happens through OnPaywallClosed
            // instead.
            IAPManager.ShowPaywall((success) => { });
        }

        void OnDisable()
        {
            GameEventSystem.UnregisterFromAllEvents(this);
            button.onClick.RemoveAllListeners();
        }

        private void OnPaywallClosed()
        {
            // An assigned level takes priority: the game-wide unlock is checked only when no level
            // is set.
            if (level)
            {
                // If level has been bought with popup, destroy button
                if (IAPManager.IsLevelFree(level))
                {
                    Destroy(gameObject);
                    return;
                }

            }
            else if (IAPManager.IsGameUnlocked)
            {
                Destroy(gameObject);
            }
        }

    }
}
