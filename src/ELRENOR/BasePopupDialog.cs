/*
 * A popup that asks a question. Init shows the localized title and message and one button per label (the other
 * buttons are hidden); a press answers the callback with the button's index, -1 when the back button dismisses the
 * dialog. The caller closes the dialog, usually from the callback. ShowInfo opens the project's dialog with an OK
 * button that closes it.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ELRENOR
{
    public abstract class BasePopupDialog : PopupBaseWindow
    {
        public string ok = "GUI_Global_Ok";
        public string cancel = "GUI_Global_Cancel";

        [SerializeField]
        protected TextMeshProUGUI titleText;
        [SerializeField]
        protected TextMeshProUGUI messageText;
        [SerializeField]
        protected Button[] buttons;

        Action<int> onAnswer;

        public void Init(Action<int> onAnswer, string title, string message, params string[] buttonLabels)
        {
            this.onAnswer = onAnswer;
            if (titleText)
            {
                titleText.text = Localization.Localize(title);
            }
            if (messageText)
            {
                messageText.text = Localization.Localize(message);
            }
            for (int i = 0; i < buttons.Length; i++)
            {
                int index = i;
                Button button = buttons[i];
                button.onClick.RemoveAllListeners();
                button.gameObject.SetActive(i < buttonLabels.Length);
                if (i < buttonLabels.Length)
                {
                    button.interactable = true;
                    TextMeshProUGUI label = button.GetComponentInChildren<TextMeshProUGUI>(true);
                    if (label)
                    {
                        label.text = Localization.Localize(buttonLabels[i]);
                    }
                    button.onClick.AddListener(() => Answer(index));
                }
            }
        }

        // Presses made once the dialog is closing are ignored.
        public void Answer(int index)
        {
            if (IsOpen)
            {
                onAnswer?.Invoke(index);
            }
        }

        public override void OnBackButton()
        {
            Answer(-1);
            if (IsOpen)
            {
                Close();
            }
        }

        public static void ShowInfo(string title, string message)
        {
            TMPPopupDialog dialog = PopupManager.PopWindow(PopupManager.popupList.dialogPopup);
            dialog.Init(answer => dialog.Close(), title, message, dialog.ok);
        }
    }
}
