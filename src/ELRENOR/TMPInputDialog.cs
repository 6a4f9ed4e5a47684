/*
 * A question dialog with a text field (PopupList.inputPopup). Init also limits the text's length; the validation
 * given to SetValidation checks the text at once and whenever it changes, so that the caller can colour it and
 * disable buttons.
 */
using System;
using TMPro;
using UnityEngine;

namespace ELRENOR
{
    public class TMPInputDialog : BasePopupDialog
    {
        [SerializeField]
        TMP_InputField inputField;

        public string Text
        {
            get => inputField.text;
            set => inputField.text = value;
        }

        public void Init(Action<int> onAnswer, string title, string message, int maxLength, string[] buttonLabels)
        {
            inputField.characterLimit = maxLength;
            Init(onAnswer, title, message, buttonLabels);
        }

        public void SetValidation(Action<string> validate)
        {
            inputField.onValueChanged.RemoveAllListeners();
            inputField.onValueChanged.AddListener(text => validate(text));
            validate(Text);
        }

        public void SetPlaceHolderText(string text)
        {
            if (inputField.placeholder is TMP_Text placeholder)
            {
                placeholder.text = Localization.Localize(text);
            }
        }

        public void SetInputTextColor(Color color)
        {
            inputField.textComponent.color = color;
        }

        public void SetButtonsInteractable(bool interactable, int exceptIndex)
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                if (i != exceptIndex)
                {
                    buttons[i].interactable = interactable;
                }
            }
        }
    }
}
