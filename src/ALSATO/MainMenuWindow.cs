/*
 * The main menu window (PopupList.mainMenuWindow).
 */
using ELRENOR;

namespace ALSATO
{
    public class MainMenuWindow : PopupBaseWindow
    {
    }
}
