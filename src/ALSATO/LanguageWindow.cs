/*
 * The language choice window (PopupList.languageWindow).
 */
using ELRENOR;

namespace ALSATO
{
    public class LanguageWindow : PopupBaseWindow
    {
    }
}
