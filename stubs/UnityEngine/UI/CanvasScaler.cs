// Stand-in for UnityEngine.UI.CanvasScaler: gives its root screen-space canvas a scale factor, constant or from the
// screen size against a reference resolution, so that the canvas is screen/scaleFactor units wide.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }

        [SerializeField]
        ScaleMode m_UiScaleMode;
        [SerializeField]
        float m_ScaleFactor = 1f;
        [SerializeField]
        Vector2 m_ReferenceResolution = new Vector2(800f, 600f);
        [SerializeField]
        ScreenMatchMode m_ScreenMatchMode;
        [SerializeField]
        [Range(0f, 1f)]
        float m_MatchWidthOrHeight;
        [SerializeField]
        float m_ReferencePixelsPerUnit = 100f;
        Vector2 screen;

        public ScaleMode uiScaleMode { get => m_UiScaleMode; set { m_UiScaleMode = value; Handle(); } }
        public float scaleFactor { get => m_ScaleFactor; set { m_ScaleFactor = Mathf.Max(0.01f, value); Handle(); } }
        public Vector2 referenceResolution { get => m_ReferenceResolution; set { m_ReferenceResolution = value; Handle(); } }
        public ScreenMatchMode screenMatchMode { get => m_ScreenMatchMode; set { m_ScreenMatchMode = value; Handle(); } }
        public float matchWidthOrHeight { get => m_MatchWidthOrHeight; set { m_MatchWidthOrHeight = value; Handle(); } }
        public float referencePixelsPerUnit { get => m_ReferencePixelsPerUnit; set { m_ReferencePixelsPerUnit = value; Handle(); } }

        protected override void OnEnable() => Handle();

        protected override void OnDisable()
        {
            Canvas canvas = GetComponent<Canvas>();
            if (canvas != null)
            {
                // Only the scale factor is reset here; Unity also sets the canvas's reference
                // pixels per unit back to 100.
                canvas.scaleFactor = 1f;
            }
        }

        protected virtual void Update() => Handle();

        protected virtual void Handle()
        {
            Canvas canvas = GetComponent<Canvas>();
            if (!IsActive() || canvas == null || !canvas.isRootCanvas || canvas.renderMode == RenderMode.WorldSpace)
            {
                return;
            }
            float s = m_ScaleFactor;
            if (m_UiScaleMode == ScaleMode.ScaleWithScreenSize && m_ReferenceResolution.x > 0f && m_ReferenceResolution.y > 0f)
            {
                float w = Screen.width / m_ReferenceResolution.x, h = Screen.height / m_ReferenceResolution.y;
                s = m_ScreenMatchMode == ScreenMatchMode.Expand ? Mathf.Min(w, h)
                    : m_ScreenMatchMode == ScreenMatchMode.Shrink ? Mathf.Max(w, h)
                    : Mathf.Exp(Mathf.Lerp(Mathf.Log(w), Mathf.Log(h), m_MatchWidthOrHeight));
            }
            else if (m_UiScaleMode == ScaleMode.ConstantPhysicalSize)
            {
                // The target is a fixed 96 DPI with no fallback, so a Screen.dpi of 0 gives a
                // scale of 0; Unity uses its physical-unit and fallback-DPI settings.
                s = Screen.dpi / 96f;
            }
            var now = new Vector2(Screen.width, Screen.height);
            if (s != canvas.scaleFactor || now != screen)
            {
                screen = now;
                canvas.scaleFactor = s;
            }
            canvas.referencePixelsPerUnit = m_ReferencePixelsPerUnit;
        }
    }
}
