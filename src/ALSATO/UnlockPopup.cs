/*
 * Popup that announces a newly unlocked level on the world map: a title, two messages, a picture
 * and an optional "unlocked" mark. The action given to Init runs once the popup has closed.
 */
using System;
using ELRENOR;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ALSATO
{
    public class UnlockPopup : PopupBaseWindow
    {
        [SerializeField] TextMeshProUGUI titleText;
        [SerializeField] TextMeshProUGUI messageText;
        [SerializeField] TextMeshProUGUI secondMessageText;
        [SerializeField] Image image;
        [SerializeField] GameObject unlockedMark;

        Action onClosed;

        public void Init(string title, string message, string secondMessage, bool showUnlocked, Sprite sprite, Action onClosed)
        {
            this.onClosed = onClosed;
            SetText(titleText, title);
            SetText(messageText, message);
            SetText(secondMessageText, secondMessage);
            if (image)
            {
                image.gameObject.SetActive(sprite);
                image.sprite = sprite;
            }
            if (unlockedMark)
            {
                unlockedMark.SetActive(showUnlocked);
            }
        }

        static void SetText(TextMeshProUGUI text, string key)
        {
            if (text)
            {
                text.gameObject.SetActive(!string.IsNullOrEmpty(key));
                text.text = string.IsNullOrEmpty(key) ? "" : Localization.Localize(key);
            }
        }

        public override void OnClosed()
        {
            base.OnClosed();
            var action = onClosed;
            onClosed = null;
            action?.Invoke();
        }
    }
}
