// Stand-in for UnityEngine.Canvas, CanvasGroup and CanvasRenderer. A root screen-space canvas covers the screen in
// pixel units, so its children's rectangles are screen rectangles; nothing is drawn.
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public enum AdditionalCanvasShaderChannels { None = 0, TexCoord1 = 1, TexCoord2 = 2, TexCoord3 = 4, Normal = 8, Tangent = 16 }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        [SerializeField]
        RenderMode m_RenderMode;
        [SerializeField]
        Camera m_Camera;
        [SerializeField]
        int m_SortingOrder;
        [SerializeField]
        bool m_OverrideSorting;
        [SerializeField]
        float m_PlaneDistance = 100f;
        [SerializeField]
        string m_SortingLayerName = "Default";

        public RenderMode renderMode { get => m_RenderMode; set { m_RenderMode = value; FitScreen(); } }
        public Camera worldCamera { get => m_Camera; set => m_Camera = value; }
        public bool overrideSorting { get => m_OverrideSorting; set => m_OverrideSorting = value; }
        public float planeDistance { get => m_PlaneDistance; set => m_PlaneDistance = value; }
        public string sortingLayerName { get => m_SortingLayerName; set => m_SortingLayerName = value; }
        /// <summary>
        /// In this stub this is stored apart from sortingLayerName, so setting one leaves the other
        /// unchanged; in Unity both name the same sorting layer.
        /// </summary>
        public int sortingLayerID { get; set; }
        float m_ScaleFactor = 1f;

        // Set by a CanvasScaler: a root screen canvas is then screen/scaleFactor units wide, scaled up to the screen.
        public float scaleFactor { get => m_ScaleFactor; set { m_ScaleFactor = value > 0f ? value : 1f; FitScreen(); } }
        public float referencePixelsPerUnit { get; set; } = 100f;
        public bool pixelPerfect { get; set; }
        public AdditionalCanvasShaderChannels additionalShaderChannels { get; set; }

        public int sortingOrder
        {
            get => isRootCanvas || m_OverrideSorting ? m_SortingOrder : ParentCanvas().sortingOrder;
            set => m_SortingOrder = value;
        }

        Canvas ParentCanvas() => transform.parent != null ? transform.parent.GetComponentInParent<Canvas>(true) : null;

        public bool isRootCanvas => ParentCanvas() == null;

        public Canvas rootCanvas
        {
            get
            {
                Canvas c = this;
                for (Canvas p = ParentCanvas(); p != null; p = p.ParentCanvas())
                {
                    c = p;
                }
                return c;
            }
        }

        public Rect pixelRect => new Rect(0, 0, Screen.width, Screen.height);

        void OnEnable() => FitScreen();

        internal void FitScreen()
        {
            if (m_RenderMode == RenderMode.WorldSpace || !isRootCanvas || !(transform is RectTransform rt))
            {
                return;
            }
            RectTransform[] laid = rt.GetComponentsInChildren<RectTransform>(true);
            Vector2[] anchored = System.Array.ConvertAll(laid, c => c.anchoredPosition);
            rt.m_AnchorMin = rt.m_AnchorMax = Vector2.zero;
            rt.m_Pivot = new Vector2(0.5f, 0.5f);
            rt.m_SizeDelta = new Vector2(Screen.width, Screen.height) / m_ScaleFactor;
            rt.m_LocalPosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            rt.m_LocalRotation = Quaternion.identity;
            rt.m_LocalScale = Vector3.one * m_ScaleFactor;
            for (int i = 1; i < laid.Length; i++)
            {
                laid[i].anchoredPosition = anchored[i]; // the children keep their anchors in the new rectangle
            }
        }

        /// <summary>
        /// This does nothing in this stub; in Unity it forces every canvas to update its content at
        /// once.
        /// </summary>
        public static void ForceUpdateCanvases()
        {
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField]
        float m_Alpha = 1f;
        [SerializeField]
        bool m_Interactable = true;
        [SerializeField]
        bool m_BlocksRaycasts = true;
        [SerializeField]
        bool m_IgnoreParentGroups;

        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public bool blocksRaycasts { get => m_BlocksRaycasts; set => m_BlocksRaycasts = value; }
        public bool ignoreParentGroups { get => m_IgnoreParentGroups; set => m_IgnoreParentGroups = value; }

        internal override string Describe() => m_Alpha < 1f ? System.FormattableString.Invariant($"alpha={m_Alpha:0.##}") : null;
    }

    public sealed class CanvasRenderer : Component
    {
        Color color = Color.white;

        public bool cull { get; set; }
        public float GetAlpha() => color.a;
        public void SetAlpha(float a) => color.a = a;
        public Color GetColor() => color;
        public void SetColor(Color c) => color = c;
    }
}
