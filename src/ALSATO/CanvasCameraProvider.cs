/*
 * Assigns the Canvas's world camera to the first camera whose culling mask shares a layer with
 * cameraMask. It does this on enable and again each time the loading screen closes. The listener
 * is removed on destroy. If no camera matches, the current camera is kept.
 */
using ELRENOR;
using UnityEngine;

namespace ALSATO
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasCameraProvider : MonoBehaviour
    {
        [SerializeField] 
        private LayerMask cameraMask;

        private void Awake()
        {
            GameEventSystem.Events.requestCloseLoadingScreen.AddListener(OnLoadingScreenClose, this);
        }

        private void OnDestroy()
        {
            GameEventSystem.UnregisterFromAllEvents(this);
        }

        private void OnEnable()
        {
            OnLoadingScreenClose();
        }

        private void OnLoadingScreenClose()
        {
            Canvas canvas = GetComponent<Canvas>();
            foreach (var cam in Camera.allCameras)
            {
                // A non-zero AND means at least one layer is shared; camera order in allCameras
                // decides which match wins.
                if (( cam.cullingMask & cameraMask ) != 0 )
                {
                    canvas.worldCamera = cam;
                    return;
                }
            }
        }
    }
}
