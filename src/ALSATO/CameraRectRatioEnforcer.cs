/*
 * Fits the camera viewport to the base class's target aspect ratio, with centered bands top and
 * bottom or left and right; dropping enforcement restores the full screen.
 */
namespace ALSATO
{
    using UnityEngine;

    [RequireComponent(typeof(Camera))]
    public class CameraRectRatioEnforcer : RatioEnforcer
    {
        protected override void Enforce(bool enforce)
        {
            lastEnforce = enforce;

            // Must not use UIFitter.GetTargetSize to ignore Canvas's min/max ratios
            Camera camera = GetComponent<Camera>();

            if (!enforce) {
                camera.rect = new Rect(0, 0, 1, 1);
                return;
            }

            if (NoCorrectionNeeded(out float targetRatio)) {
                return;
            }

            // Screen aspect divided by target aspect: below 1 the screen is narrower than the
            // target, above 1 it is wider.
            float fixedScreenRatio = (float)Screen.width / Screen.height / targetRatio;

            if (fixedScreenRatio < 1) {
                Rect tempCameraRect = camera.rect;
                tempCameraRect.width = 1;
                tempCameraRect.height = fixedScreenRatio;
                tempCameraRect.x = 0;
                // E.g. 1920x1080 against a target of 2: ratio 0.889, height 0.889, y 0.056,
                // leaving equal bands above and below.
                tempCameraRect.y = (1 - fixedScreenRatio) / 2f;
                camera.rect = tempCameraRect;
            } else {
                float cameraWidth = 1 / fixedScreenRatio;
                Rect tempCameraRect = camera.rect;
                tempCameraRect.width = cameraWidth;
                tempCameraRect.height = 1;
                // E.g. 2400x1080 against a target of 1.778: ratio 1.25, width 0.8, x 0.1, leaving
                // equal bands left and right.
                tempCameraRect.x = (1 - cameraWidth) / 2f;
                tempCameraRect.y = 0;
                camera.rect = tempCameraRect;
            }
        }
    }
}
