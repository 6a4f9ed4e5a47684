/*
 * Button that is hidden and unclickable each time it is enabled. It becomes visible when the
 * world-map-opened event fires, and clicking it pops the survey popup.
 */
namespace ALSATO
{
    using ELRENOR;
    using UnityEngine.UI;

    public class OpenSurveyPopupButton : ELRENORMono
    {
        public void OnEnable()
        {
            ToggleActive(false);

            GameEventSystem.Events.worldMapOpened.AddListener(OnWorldMapOpened,this);
        }
        void OnWorldMapOpened()
        {
            ToggleActive(true);
        }

        public void ToggleActive(bool active)
        {
            GetComponent<Button>().enabled = active;
            GetComponent<Image>().enabled = active;
        }

        public void OpenPopup()
        {
            PopupManager.PopWindow<SurveyPopup>(PopupManager.popupList.surveyPopup);
        }
    }
}
