/*
 * A balloon holding a line of dialog, its background fitted to the text, with a pointer towards the speaker.
 */
using TMPro;
using UnityEngine;

namespace ALSATO
{
    public class DialogBalloon : Balloon
    {
        [SerializeField] protected TMP_Text text;
        [SerializeField] RectTransform background;
        [SerializeField] Vector2 textMargin = new Vector2(40f, 30f);
        [Tooltip("One per BalloonParameters.BalloonPointer value")]
        [SerializeField] GameObject[] pointers = new GameObject[0];

        public void Init(BalloonParameters.BalloonPointer pointer, string textValue)
        {
            if (text)
            {
                text.text = textValue;
            }
            for (int i = 0; i < pointers.Length; i++)
            {
                pointers[i].SetActive(i == (int)pointer);
            }
        }

        // The text is set after the balloon is made, so the fit waits a moment.
        protected virtual void OnEnable()
        {
            Invoke(nameof(FitToText), 0.05f);
        }

        protected virtual Vector2 TextOffset() => textMargin;

        public void FitToText()
        {
            if (text && background)
            {
                background.sizeDelta = new Vector2(text.preferredWidth, text.preferredHeight) + TextOffset();
            }
        }

        // The event of the opening animation.
        protected virtual void OnOpened()
        {
        }
    }
}
