/*
 * Runs the symbols mini-game. Init gives each master (in their order) a symbol of the preset and activates the first.
 * When a symbol is validated its fragments fade in, then the next master is activated; after the last one the
 * window finishes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace ALSATO.MiniGames.Symbols
{
    public class SymbolsContainer : MonoBehaviour
    {
        /// <summary>
        /// Each validation fades its Image children to full opacity, then destroys all its children
        /// before the next master starts.
        /// </summary>
        public RectTransform fragmentsContainer;
        [SerializeField]
        private float revealDuration = 0.5f;

        /// <summary>
        /// Set in Init from the parent window; Symbol reads it to report correct and incorrect
        /// clicks.
        /// </summary>
        [HideInInspector]
        public SymbolsMinigameWindow _context;

        /// <summary>
        /// Sorted by order and cut to the preset's symbol count, so master i always plays preset
        /// symbol i.
        /// </summary>
        private List<SymbolMaster> masters;
        private int current;

        /// <summary>
        /// Only valid after Init, and while current is below masters.Count.
        /// </summary>
        public SymbolMaster Current => masters[current];

        public void Init()
        {
            _context = GetComponentInParent<SymbolsMinigameWindow>();
            var symbols = _context.currentPreset.symbols;
            // Inactive masters are included and then switched on below. For example, 5 masters and
            // 3 preset symbols use the three lowest orders, and the other two are left as they
            // were. With fewer masters than symbols, the extra symbols are never played.
            masters = GetComponentsInChildren<SymbolMaster>(true).OrderBy(m => m.order).Take(symbols.Length).ToList();
            for (int i = 0; i < masters.Count; i++)
            {
                masters[i].container = this;
                masters[i].mainSprite = symbols[i].symbol.mainSprite;
                // The sprites are copied into a new list, so changes the master makes to its list
                // do not touch the preset's array.
                masters[i].symbols = new List<Sprite>(symbols[i].symbol.symbols);
                masters[i].gameObject.SetActive(true);
            }
            current = 0;
            Activate();
        }

        private void Activate()
        {
            var symbol = _context.currentPreset.symbols[current];
            // The number of pieces shown is capped by the sprites available. For example, 8
            // possibilities with 6 sprites shows 6 pieces.
            Current.Activate(Mathf.Min(symbol.possibilities, Current.symbols.Count));
        }

        public void ValidateSymbol()
        {
            Current.Validate();
            _context.OnGameCorrect();
            StartCoroutine(Next());
        }

        private IEnumerator Next()
        {
            foreach (Image fragment in fragmentsContainer.GetComponentsInChildren<Image>())
            {
                fragment.DOFade(1f, revealDuration);
            }
            // Waits for the fades to finish before the fragments are destroyed.
            yield return new WaitForSeconds(revealDuration);

            foreach (Transform fragment in fragmentsContainer)
            {
                Destroy(fragment.gameObject);
            }
            // The increment happens before the test. With 3 masters, validating index 2 makes
            // current 3, so the window finishes.
            if (++current < masters.Count)
            {
                Activate();
            }
            else
            {
                _context.Finished();
            }
        }
    }
}
