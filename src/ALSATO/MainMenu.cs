/*
 * The main-menu location's scene: opens the main menu window (PopupList.mainMenuWindow) on the scene's canvas, so
 * that the window goes with the scene.
 */
using System.Collections;
using ELRENOR;
using UnityEngine;

namespace ALSATO
{
    public class MainMenu : ELRENORMono
    {
        [SerializeField] Canvas canvas;

        public override IEnumerator Init()
        {
            PopupManager.PopWindow(PopupManager.popupList.mainMenuWindow, wantedCanvas: canvas);
            return base.Init();
        }
    }
}
