/*
 * The circle on which the pieces of the current symbol are laid out; it keeps the rects it placed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ALSATO.MiniGames.Symbols
{
    public class SymbolField : MonoBehaviour
    {
        [SerializeField]
        private float radius = 300f;

        [HideInInspector]
        public List<RectTransform> rects = new List<RectTransform>();

        public void PlaceSymbol(float rad, RectTransform rect)
        {
            rect.anchoredPosition = new Vector2(Mathf.Cos(rad), Mathf.Sin(rad)) * radius;
            rects.Add(rect);
        }
    }
}
