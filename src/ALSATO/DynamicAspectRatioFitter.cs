/*
 * Drives an AspectRatioFitter from the screen size. When enforcing is off, the fitter simply
 * follows the screen ratio. When it is on, the ratio comes from RatioEnforcer.NoCorrectionNeeded,
 * and the fitter is enabled and updated only if a correction is needed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ALSATO
{
    [RequireComponent(typeof(AspectRatioFitter))]
    public class DynamicAspectRatioFitter : RatioEnforcer
    {
        AspectRatioFitter ratioFitter;

        protected override void Enforce(bool enforce)
        {
            ratioFitter = GetComponent<AspectRatioFitter>();
            
            // The float cast avoids integer division; 1920×1080 gives 1.777… instead of 1.
            var aspectRatio = (float) Screen.width / Screen.height;

            if ( enforce == false)
            {
                ratioFitter.aspectRatio = aspectRatio;
                return;
            }

            // do nothing if no correction is needed 
            if ( RatioEnforcer.NoCorrectionNeeded(out aspectRatio) )
                return;

            ratioFitter.enabled = true;
            ratioFitter.aspectRatio = aspectRatio;
        }
    }
}
