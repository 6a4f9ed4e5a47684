/*
 * The main menu window (PopupList.mainMenuWindow). Play is the way into the game: a profile that has not played the
 * prologue plays it (GameStart), the others go to the world map.
 */
using ELRENOR;

namespace ALSATO
{
    public class MainMenuWindow : PopupBaseWindow
    {
        public void OnPlayButtonPressed()
        {
            if (PlayerData.LoadInt(GameStart.PLAYED_INTRO_KEY, 0) == 0)
            {
                GameStart.Instance.PlayGameIntro("mainmenu");
            }
            else
            {
                LevelsManifest.LoadWorldMap();
            }
        }
    }
}
