namespace ALSATO
{
    using ELRENOR;
    using UnityEngine;
    using UnityEngine.UI;

    [RequireComponent(typeof(CanvasScaler))]
    public class CanvasScalerRatioEnforcer : RatioEnforcer
    {
        [Space]
        [SerializeField] private bool overrideMaxRatio;
        [ConditionalHide("overrideMaxRatio")] public float maxRatio;
        [Space]
        [SerializeField] private float enforcedWidthOrHeight;
        [SerializeField] private float freeWidthOrHeight = 1;


        protected override void Enforce(bool enforce)
        {
            lastEnforce = enforce;
            CanvasScaler canvasScaler = GetComponent<CanvasScaler>();

            if (!enforce) {
                canvasScaler.matchWidthOrHeight = freeWidthOrHeight;
                return;
            }

            float realRatio = (float)Screen.width / Screen.height;

            if (realRatio > (overrideMaxRatio ? maxRatio : ScriptableObjectSingleton<ApplicationParameters>.Instance.maxRatio)) {
                // Ratios such as 21:9 may cause scaling issues on text
                // Applying this fix purely as a workaround on a special case
                // UI is fairly affected by this ending up with texts being too small
                return;
            }

            canvasScaler.matchWidthOrHeight = enforcedWidthOrHeight;
        }
    }
}
