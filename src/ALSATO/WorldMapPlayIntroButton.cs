/*
 * Opens a yes/no dialog offering to replay the prologue and, when Yes is picked, plays the game
 * intro from the world map once the dialog has closed.
 */
using UnityEngine;
using ELRENOR;

namespace ALSATO
{
    public class WorldMapPlayIntroButton : ELRENORMono
    {
        [SerializeField]
        [LocalizedText]
        private string titleKey = "GUI_WorldMap_PlayPrologue_Title";

        [SerializeField]
        [LocalizedText]
        private string contentKey = "GUI_WorldMap_PlayPrologue_Content";

        private BasePopupDialog popupDialog;

        private void OnIntroDialogAnswer(int answerIndex)
        {
            popupDialog.Close(new System.Action(() =>
            {
                // Index 1 is the second label, Yes. The intro starts inside the close callback,
                // and the dialog reference is dropped after that.
                if (answerIndex == 1)
                {
                    GameStart.Instance.PlayGameIntro("worldmap");
                }

                popupDialog = null;
            }));
        }

        public void OnButtonClicked()
        {
            popupDialog = PopupManager.PopWindow<TMPPopupDialog>(prefabPopup: PopupManager.popupList.dialogPopup);
            popupDialog.Init(new System.Action<int>(OnIntroDialogAnswer), titleKey, contentKey, new string[]{"GUI_Global_No", "GUI_Global_Yes"});
        }
    }
}
