/*
 * The credits window (PopupList.creditsWindow and endOfGameCreditsWindow).
 */
using ELRENOR;

namespace ALSATO
{
    public class CreditsWindow : PopupBaseWindow
    {
    }
}
