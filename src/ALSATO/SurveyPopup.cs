/*
 * The survey popup (PopupList.surveyPopup), opened from the world map by OpenSurveyPopupButton.
 */
using ELRENOR;

namespace ALSATO
{
    public class SurveyPopup : PopupBaseWindow
    {
    }
}
