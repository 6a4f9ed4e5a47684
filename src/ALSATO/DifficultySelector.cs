/*
 * Fills a difficulty list from a template button. Each configured difficulty level gets a clone
 * placed beside the template, labelled with its localized name and set up with the restart-dialog
 * keys. The template is then hidden so only the clones show.
 */
using ELRENOR;
using TMPro;
using UnityEngine;

namespace ALSATO
{
    class DifficultySelector : ELRENORMono
    {
        [SerializeField] DifficultyButton difficultyTogglePrefab;
        [SerializeField, LocalizedText] string titleKey = "GUI_PauseMenu_InGameDifficultyChange_Title";
        [SerializeField, LocalizedText] string contentKey = "GUI_PauseMenu_InGameDifficultyChange_Content";

        private void Awake()
        {
            Initialize();
        }

        public void Initialize()
        {
            // Levels come from the GameParameters singleton in their configured order, which sets
            // the button order.
            foreach ( GameDifficulty diff in ELRENOR.ScriptableObjectSingleton<GameParameters>.Instance?.difficultyLevels ) 
            {
                // Clones share the template's parent, so they appear in the same layout group.
                var newButton = Instantiate( difficultyTogglePrefab, difficultyTogglePrefab.transform.parent );
                newButton.GetComponentInChildren<TextMeshProUGUI>().SetText( Localization.Localize( diff.displayName ) );
                newButton.Init( diff, titleKey, contentKey );
            }

            // The template is hidden last, so the clones made from it while it was active are
            // unaffected.
            difficultyTogglePrefab.gameObject.SetActive( false );
        }
    }
}
