/*
 * Makes the objectives panel block raycasts only while the UI fade event reports true.
 */
using ELRENOR;
using UnityEngine;

namespace ALSATO
{
    public class ObjectivesFolder : MonoBehaviour
    {
        public CanvasGroup dockCanvas;
        public RectTransform dockRect;
        public CanvasGroup folderCanvas;
        private CanvasGroup thisCanvasGroup;

        private void OnEnable()
        {
            GameEventSystem.Events.onUiFade.AddListener(OnUiFade,this);
            // Needs a CanvasGroup on the same object, which is fetched again on each enable.
            thisCanvasGroup = GetComponent<CanvasGroup>();
        }

        private void OnDisable()
        {
            GameEventSystem.UnregisterFromAllEvents(this);
        }

        private void OnUiFade(bool fade)
        {
            thisCanvasGroup.blocksRaycasts = fade;
        }
    }
}
