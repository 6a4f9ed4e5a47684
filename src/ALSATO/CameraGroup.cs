/*
 * Drives several orthographic cameras as one. A base size is taken from the application parameters
 * for the nearest supported screen ratio, and zoom divides that base. Position moves the group's
 * transform within its parent's plane. The base is reset on enable and at each start of shift, and
 * the mask image is cleared when the loading screen is asked to close.
 */
namespace ALSATO
{
    using UnityEngine;
    using UnityEngine.UI;
    using static ELRENOR.GameEventSystem;

    public class CameraGroup : ELRENOR.ELRENORMono
    {
        [SerializeField] private Camera[] cameras;
        /// <summary>
        /// Base size before zoom; SetZoom scales from it, so it must be non-zero before any zoom is
        /// applied.
        /// </summary>
        private float orthographicSize;

        [SerializeField] private Image cameraMask;
        /// <summary>
        /// Last applied zoom, used to skip repeated calls; -1 means the next zoom must be applied.
        /// </summary>
        private float previousZoomFactor = -1;


        private void OnEnable()
        {
            ResetBaseOrthographicSizeAndZoom();

            Events.startOfShift.AddListener(OnStartOfShift, this);
            Events.requestCloseLoadingScreen.AddListener(OnCloseLoadingScreen, this);
        }

        private void OnCloseLoadingScreen()
        {
            SetMaskColor(Color.clear);
        }

        private void OnDisable()
        {
            ELRENOR.GameEventSystem.UnregisterFromAllEvents(this);
        }

        private void OnStartOfShift(Level arg0)
        {
            ResetBaseOrthographicSizeAndZoom();
        }


        public void ResetBaseOrthographicSizeAndZoom()
        {
            float realScreenRatio = ELRENOR.ScreenHelpers.GetRealScreenRatio();
            orthographicSize = ApplicationParameters.Instance.NearestRatio(realScreenRatio).cameraZoom;
            
            SetOrthographicSize(orthographicSize);
            SetPosition(Vector2.zero);
        }

        public void SetZoom(float zoomFactor, bool allowRetry = true)
        {
            if (ELRENOR.Vector2Extensions.IsZero(zoomFactor) || ELRENOR.Vector2Extensions.IsZero(orthographicSize)) {
                // Retries once after recomputing the base; passing false stops further recursion,
                // so a zero zoom factor ends in the error log.
                if (allowRetry) {
                    ResetBaseOrthographicSizeAndZoom();
                    SetZoom(zoomFactor, false);
                } else {
                    Debug.LogError("Trying to set orthographic size to zero");
                }
                return;
            }

            if (zoomFactor == previousZoomFactor) {
                return;
            }

            previousZoomFactor = zoomFactor;
            // Size is inversely proportional to zoom: a base of 5 with zoom 2 gives 2.5, so the
            // cameras show the scene twice as close.
            zoomFactor = 1 / zoomFactor;

            for (int i = 0; i < cameras.Length; i++) {
                cameras[i].orthographicSize = orthographicSize * zoomFactor;
            }
        }

        public void SetPosition(Vector2 position)
        {
            transform.localPosition = new Vector3(position.x, position.y, transform.localPosition.z);
        }

        public void ResetAfter(float time)
        {
            // Invoke finds the method by its string name, so renaming
            // ResetBaseOrthographicSizeAndZoom breaks this delayed reset.
            Invoke("ResetBaseOrthographicSizeAndZoom", time);
        }

        public void SetOrthographicSize(float wantedSize)
        {
            if (ELRENOR.Vector2Extensions.IsZero(wantedSize)) {
                Debug.LogError("Trying to set orthographic size to zero");
                return;
            }

            orthographicSize = wantedSize;
            // Clearing the cache forces the next SetZoom to reapply, since the cameras now show
            // the unzoomed size.
            previousZoomFactor = -1;
            
            for (int i = 0; i < cameras.Length; i++) {
                cameras[i].orthographicSize = orthographicSize;
            }
        }

        public void SetMaskColor(Color color)
        {
            if (cameraMask) {
                cameraMask.color = color;
            } else {
                Debug.LogWarning("Missing camera mask!");
            }
        }
    }
}
