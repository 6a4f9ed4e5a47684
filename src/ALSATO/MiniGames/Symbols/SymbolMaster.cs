/*
 * One symbol on the board. Activate lights its glow and scatters pieces around the SymbolField,
 * starting at a random angle and in shuffled order (fixed in tutorials). Each piece whose sprite
 * name lacks "Fake" counts as good and adds a hidden fragment image to the container.
 * ValidatePiece counts the good pieces down and, at zero, asks the container to validate the
 * symbol. Validate shows the main sprite and clears the pieces.
 */
using System.Collections.Generic;
using ALSATO.MiniGames;
using ELRENOR;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace ALSATO.MiniGames.Symbols
{
    public class SymbolMaster : MonoBehaviour
    {
        [SerializeField]
        Symbol symbolPrefab;
        [HideInInspector]
        public RectTransform rect;
        [HideInInspector]
        public Image image;

        [HideInInspector]
        public Sprite mainSprite;

        [HideInInspector]
        public List<Sprite> symbols = new List<Sprite>();
        private List<Symbol> instantiatedSymbols = new List<Symbol>();

        [HideInInspector]
        public SymbolsContainer container;

        [SerializeField]
        GameObject glow;

        SymbolField field;

        public int order;

        /// <summary>
        /// Components and the field are looked up on each enable; Activate and Validate depend on
        /// them.
        /// </summary>
        void OnEnable()
        {
            rect = GetComponent<RectTransform>();
            image = GetComponent<Image>();
            field = FindObjectOfType<SymbolField>();
        }

        /// <summary>
        /// Each slot t swaps with a random index in [t, Count), since the int Random.Range excludes
        /// its maximum, giving a uniform order.
        /// </summary>
        void Reshuffle(List<Sprite> pieces)
        {
            // Knuth shuffle algorithm
            for (int t = 0; t < pieces.Count; t++)
            {
                Sprite tmp = pieces[t];
                int r = Random.Range(t, pieces.Count);
                pieces[t] = pieces[r];
                pieces[r] = tmp;
            }
        }

        int goodPieces;
        public void Activate(int instances)
        {
            glow.SetActive(true);
            int randomStartIndex = Random.Range(0, symbols.Count);
            float startAngle = container._context.currentPreset.isTutorial ? 0f : Random.Range(0f, 6.283f);
            // The pieces are spaced evenly, for example 4 instances gives steps of about 1.571
            // from the 6.283 total.
            var angleStep = 6.283f / instances;

            if (!container._context.currentPreset.isTutorial)
            {
                Reshuffle(symbols);
            }

            // Reads symbols[i] for each instance, so symbols must hold at least that many sprites.
            for (int i = 0; i < instances; i++)
            {
                var newInstance = Instantiate(symbolPrefab, field.transform);
                newInstance.image.sprite = symbols[i];
                newInstance.Appear();
                field.PlaceSymbol(startAngle, newInstance.GetComponent<RectTransform>());
                instantiatedSymbols.Add(newInstance);
                startAngle += angleStep;

                if (!symbols[i].name.Contains("Fake"))
                {
                    //is the right symbol so add a piece to the result
                    newInstance.isGood = true;
                    var newFragment = new GameObject();
                    newFragment.transform.SetParent(container.fragmentsContainer.transform, false);
                    var newImage = newFragment.AddComponent<Image>();
                    newImage.sprite = symbols[i];
                    newImage.preserveAspect = true;
                    newImage.GetComponent<RectTransform>().sizeDelta = Vector2.one * 200;
                    // The fragment starts fully transparent at 200 by 200 and preserves its
                    // sprite's aspect.
                    newImage.color = new Color(1f, 1f, 1f, 0f);
                    goodPieces++;
                }
            }
        }

        public void Validate()
        {
            image.sprite = mainSprite;
            glow.SetActive(false);
            foreach (var item in instantiatedSymbols)
            {
                item.Disappear();
            }
            field.rects.Clear();
        }


        /// <summary>
        /// The last good piece hands off to the container; earlier ones vanish and leave the list
        /// so Validate does not call Disappear on them again.
        /// </summary>
        public void ValidatePiece(Symbol piece)
        {
            goodPieces--;
            if (goodPieces == 0)
            {
                container.ValidateSymbol();
            }
            else
            {
                piece.Disappear();
                instantiatedSymbols.Remove(piece);
            }
        }
    }
}
