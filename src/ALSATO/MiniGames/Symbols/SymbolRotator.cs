/*
 * Turns the pieces laid on the symbol field around its centre. The window disables it in the tutorial.
 */
using UnityEngine;

namespace ALSATO.MiniGames.Symbols
{
    [RequireComponent(typeof(SymbolField))]
    public class SymbolRotator : MonoBehaviour
    {
        [SerializeField]
        private float degreesPerSecond = 20f;

        private SymbolField field;

        private void Awake()
        {
            field = GetComponent<SymbolField>();
        }

        private void Update()
        {
            Quaternion step = Quaternion.Euler(0, 0, degreesPerSecond * Time.deltaTime);
            foreach (RectTransform rect in field.rects)
            {
                if (rect)
                {
                    rect.anchoredPosition = step * rect.anchoredPosition;
                }
            }
        }
    }
}
