/*
 * Hides its game object on enable depending on context. A running LevelScheduler instance counts
 * as being in game, and its absence counts as the main menu.
 */
using ELRENOR;
using UnityEngine;

namespace ALSATO
{
    public class ConditionalShow : ELRENORMono
    {
        public enum ShowIn
        {
            InGameAndMainMenu,
            OnlyInGame,
            OnlyInMainMenu
        }
        
        [SerializeField] private ShowIn showIn;
        /// <summary>
        /// This runs on each enable, so the check is repeated every time the object is shown again.
        /// </summary>
        private void OnEnable()
        {
            switch (showIn)
            {
                // Shown in both contexts, so nothing is changed.
                case ShowIn.InGameAndMainMenu:
                    break;
                case ShowIn.OnlyInGame:
                    if ( !LevelScheduling.LevelScheduler.Instance )
                    {
                        gameObject.SetActive(false);
                    }
                    break;
                case ShowIn.OnlyInMainMenu:
                    if ( LevelScheduling.LevelScheduler.Instance )
                    {
                        gameObject.SetActive(false);
                    }
                    break;
            }
        }
    }
}
