// Stand-in for UnityEngine.UI's Graphic, MaskableGraphic, Image, RawImage and Text: they keep their colour, sprite,
// texture, text and fill values, take part in the pointer raycast and cross-fade their renderer's colour over time;
// nothing is drawn.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField]
        protected Color m_Color = Color.white;
        [SerializeField]
        bool m_RaycastTarget = true;
        [SerializeField]
        protected Material m_Material;

        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public virtual Material material { get => m_Material ?? defaultMaterial; set => m_Material = value; }
        /// <summary>
        /// Here this is the material as it is; Unity first passes it through the object's material
        /// modifiers, such as masks.
        /// </summary>
        public virtual Material materialForRendering => material;
        public virtual Material defaultMaterial => null;
        public virtual Texture mainTexture => null;
        public RectTransform rectTransform => transform as RectTransform;
        public Canvas canvas => GetComponentInParent<Canvas>(true);
        public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>();
        /// <summary>
        /// This is the sibling index here; Unity gives the renderer's absolute depth in the
        /// canvas's draw order.
        /// </summary>
        public int depth => transform.GetSiblingIndex();

        /// <summary>
        /// The dirty calls do nothing here, so no mesh, material or layout is rebuilt; Unity queues
        /// a rebuild.
        /// </summary>
        public virtual void SetAllDirty()
        {
        }

        public virtual void SetVerticesDirty()
        {
        }

        public virtual void SetMaterialDirty()
        {
        }

        public virtual void SetLayoutDirty()
        {
        }

        public virtual void SetNativeSize()
        {
        }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) =>
            CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB) =>
            ColorFades.Start(canvasRenderer, targetColor, duration, ignoreTimeScale, useRGB, useAlpha);

        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) =>
            ColorFades.Start(canvasRenderer, new Color(1f, 1f, 1f, alpha), duration, ignoreTimeScale, false, true);

        // The size this graphic asks of a layout along an axis (0 = width, 1 = height).
        internal virtual float PreferredSize(int axis) => 0f;
    }

    // Runs the cross-fades of canvas renderers, one per renderer, over game (or unscaled) time.
    static class ColorFades
    {
        class Fade
        {
            public CanvasRenderer renderer;
            public Color from, to;
            public float time, duration;
            public bool unscaled;
        }

        static readonly List<Fade> fades = new List<Fade>();

        static ColorFades()
        {
            Player.Systems += Step;
            Player.ResetHooks += fades.Clear;
        }

        internal static void Start(CanvasRenderer r, Color target, float duration, bool unscaled, bool rgb, bool alpha)
        {
            fades.RemoveAll(f => f.renderer == r);
            Color from = r.GetColor();
            Color to = new Color(rgb ? target.r : from.r, rgb ? target.g : from.g, rgb ? target.b : from.b, alpha ? target.a : from.a);
            if (duration <= 0f)
            {
                r.SetColor(to);
                return;
            }
            fades.Add(new Fade { renderer = r, from = from, to = to, duration = duration, unscaled = unscaled });
        }

        static void Step()
        {
            foreach (Fade f in fades.ToArray())
            {
                if (f.renderer == null)
                {
                    fades.Remove(f);
                    continue;
                }
                f.time += f.unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
                f.renderer.SetColor(Color.Lerp(f.from, f.to, f.time / f.duration));
                if (f.time >= f.duration)
                {
                    fades.Remove(f);
                }
            }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
        public bool maskable { get; set; } = true;
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
        public enum OriginHorizontal { Left, Right }
        public enum OriginVertical { Bottom, Top }
        public enum Origin90 { BottomLeft, TopLeft, TopRight, BottomRight }
        public enum Origin180 { Bottom, Left, Top, Right }
        public enum Origin360 { Bottom, Right, Top, Left }

        [SerializeField]
        Sprite m_Sprite;
        [SerializeField]
        Type m_Type;
        [SerializeField]
        bool m_PreserveAspect;
        [SerializeField]
        bool m_FillCenter = true;
        [SerializeField]
        FillMethod m_FillMethod = FillMethod.Radial360;
        [SerializeField]
        float m_FillAmount = 1f;
        [SerializeField]
        bool m_FillClockwise = true;
        [SerializeField]
        int m_FillOrigin;
        [System.NonSerialized]
        Sprite m_OverrideSprite;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Sprite overrideSprite { get => m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; set => m_OverrideSprite = value; }
        public Type type { get => m_Type; set => m_Type = value; }
        public bool preserveAspect { get => m_PreserveAspect; set => m_PreserveAspect = value; }
        public bool fillCenter { get => m_FillCenter; set => m_FillCenter = value; }
        public FillMethod fillMethod { get => m_FillMethod; set => m_FillMethod = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        public bool fillClockwise { get => m_FillClockwise; set => m_FillClockwise = value; }
        public int fillOrigin { get => m_FillOrigin; set => m_FillOrigin = value; }
        public float alphaHitTestMinimumThreshold { get; set; }
        public bool useSpriteMesh { get; set; }
        /// <summary>
        /// With no sprite this is null here; Unity then gives the material's main texture or a
        /// white texture.
        /// </summary>
        public override Texture mainTexture => overrideSprite != null ? overrideSprite.texture : null;
        /// <summary>
        /// Always false here; Unity reports whether the sprite has a border.
        /// </summary>
        public bool hasBorder => false;
        /// <summary>
        /// Always 1 here, so SetNativeSize uses the sprite's pixel size as it is; Unity divides by
        /// the sprite's pixels per unit over the canvas's reference value, and also sets anchorMax
        /// to anchorMin.
        /// </summary>
        public float pixelsPerUnit => 1f;

        public override void SetNativeSize()
        {
            if (overrideSprite != null && rectTransform != null)
            {
                rectTransform.sizeDelta = overrideSprite.rect.size;
            }
        }

        internal override float PreferredSize(int axis) => overrideSprite != null ? overrideSprite.rect.size[axis] : 0f;
        internal override string Describe() => overrideSprite != null ? "sprite=" + overrideSprite.name : null;
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField]
        Texture m_Texture;
        [SerializeField]
        Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        public Texture texture { get => m_Texture; set => m_Texture = value; }
        public Rect uvRect { get => m_UVRect; set => m_UVRect = value; }
        public override Texture mainTexture => m_Texture;

        public override void SetNativeSize()
        {
            if (m_Texture != null && rectTransform != null)
            {
                rectTransform.sizeDelta = new Vector2(m_Texture.width * m_UVRect.width, m_Texture.height * m_UVRect.height);
            }
        }

        internal override float PreferredSize(int axis) => m_Texture == null ? 0f : axis == 0 ? m_Texture.width * m_UVRect.width : m_Texture.height * m_UVRect.height;
        internal override string Describe() => m_Texture != null ? "texture=" + m_Texture.name : null;
    }

    public class Text : MaskableGraphic
    {
        [SerializeField]
        [TextArea(3, 10)]
        protected string m_Text = "";
        [SerializeField]
        Font m_Font;
        [SerializeField]
        int m_FontSize = 14;
        [SerializeField]
        FontStyle m_FontStyle;
        [SerializeField]
        TextAnchor m_Alignment;

        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public Font font { get => m_Font; set => m_Font = value; }
        public int fontSize { get => m_FontSize; set => m_FontSize = value; }
        public FontStyle fontStyle { get => m_FontStyle; set => m_FontStyle = value; }
        public TextAnchor alignment { get => m_Alignment; set => m_Alignment = value; }
        public bool supportRichText { get; set; } = true;
        public bool resizeTextForBestFit { get; set; }
        public float lineSpacing { get; set; } = 1f;
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public VerticalWrapMode verticalOverflow { get; set; }
        /// <summary>
        /// This is an estimate from length and size: half the font size per character, and 1.2
        /// times it for one line (10 characters at size 14 give 70 by 16.8); Unity measures the
        /// generated text with its font.
        /// </summary>
        public virtual float preferredWidth => m_Text.Length * m_FontSize * 0.5f;
        public virtual float preferredHeight => m_FontSize * 1.2f;

        internal override float PreferredSize(int axis) => axis == 0 ? preferredWidth : preferredHeight;
        internal override string Describe() => "text=\"" + m_Text + "\"";
    }

    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }
}

namespace UnityEngine
{
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
}
