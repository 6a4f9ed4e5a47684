/*
 * Turns the attached camera off when ratio enforcement is dropped, and on when enforcement applies
 * and the base class reports a correction is needed; otherwise leaves it unchanged.
 */
namespace ALSATO
{
    using UnityEngine;

    [RequireComponent(typeof(Camera))]
    public class CameraEnableForRatioEnforcer : RatioEnforcer
    {
        protected override void Enforce(bool enforce)
        {
            lastEnforce = enforce;
            Camera camera = GetComponent<Camera>();

            if (!enforce) {
                camera.enabled = false;
                return;
            }

            if (NoCorrectionNeeded(out float targetRatio)) {
                return;
            }

            camera.enabled = true;
        }
    }
}
