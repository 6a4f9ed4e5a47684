// Stand-in for TextMeshPro's text components (TMP_Text, TextMeshProUGUI, TextMeshPro), font and sprite assets: they
// keep their text, style and material values (fontMaterial is the text's own copy of the shared one); nothing is laid
// out or drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// Only these eleven alignments exist in this stub; TextMeshPro's own enum has many more, such
    /// as the baseline, geometry and capline alignments.
    /// </summary>
    public enum TextAlignmentOptions { TopLeft = 257, Top = 258, TopRight = 260, Left = 513, Center = 514, Right = 516, BottomLeft = 1025, Bottom = 1026, BottomRight = 1028, Midline = 4610, Justified = 520 }
    public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, SmallCaps = 32, Strikethrough = 64 }
    public enum TextOverflowModes { Overflow, Ellipsis, Masking, Truncate, ScrollRect, Page, Linked }

    public class TMP_Asset : ScriptableObject
    {
    }

    public class TMP_FontAsset : TMP_Asset
    {
        public Material material;
    }

    public class TMP_SpriteAsset : TMP_Asset
    {
        public Texture spriteSheet;
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField]
        [TextArea(5, 10)]
        protected string m_text = "";
        [SerializeField]
        protected TMP_FontAsset m_fontAsset;
        [SerializeField]
        protected float m_fontSize = 36f;
        [SerializeField]
        protected FontStyles m_fontStyle;
        [SerializeField]
        protected TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;
        [SerializeField]
        protected Material m_sharedMaterial;
        [SerializeField]
        protected TMP_SpriteAsset m_spriteAsset;
        Material m_fontMaterial;

        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public TMP_FontAsset font { get => m_fontAsset; set => m_fontAsset = value; }
        public TMP_SpriteAsset spriteAsset { get => m_spriteAsset; set => m_spriteAsset = value; }

        public Material fontSharedMaterial
        {
            get => m_sharedMaterial != null ? m_sharedMaterial : m_fontAsset != null ? m_fontAsset.material : null;
            set
            {
                m_sharedMaterial = value;
                m_fontMaterial = null;
            }
        }

        public Material fontMaterial
        {
            get
            {
                if (m_fontMaterial == null)
                {
                    Material shared = fontSharedMaterial;
                    m_fontMaterial = shared != null ? new Material(shared) : new Material();
                    m_sharedMaterial = m_fontMaterial;
                }
                return m_fontMaterial;
            }
            set => m_sharedMaterial = m_fontMaterial = value;
        }
        public float fontSize { get => m_fontSize; set => m_fontSize = value; }
        public FontStyles fontStyle { get => m_fontStyle; set => m_fontStyle = value; }
        public TextAlignmentOptions alignment { get => m_textAlignment; set => m_textAlignment = value; }
        /// <summary>
        /// Stored only, and fontSize is never changed here; TextMeshPro, when auto-sizing is on,
        /// picks a size between fontSizeMin and fontSizeMax that fits the text.
        /// </summary>
        public bool enableAutoSizing { get; set; }
        public float fontSizeMin { get; set; } = 18f;
        public float fontSizeMax { get; set; } = 72f;
        public bool richText { get; set; } = true;
        public bool isRightToLeftText { get; set; }
        public bool enableWordWrapping { get; set; } = true;
        public TextOverflowModes overflowMode { get; set; }
        public int maxVisibleCharacters { get; set; } = 99999;
        public float characterSpacing { get; set; }
        public float lineSpacing { get; set; }
        public Vector4 margin { get; set; }
        public Color faceColor { get => color; set => color = value; }
        public float alpha { get => color.a; set => color = new Color(color.r, color.g, color.b, value); }
        /// <summary>
        /// Estimated as half the font size per character, with no regard to the font's glyph
        /// widths, spacing, rich-text tags or wrapping, all of which TextMeshPro measures; for
        /// example, 10 characters at size 36 give 180.
        /// </summary>
        public virtual float preferredWidth => m_text.Length * m_fontSize * 0.5f;
        /// <summary>
        /// One line's height, 1.2 times the font size, however many lines the text would wrap to.
        /// </summary>
        public virtual float preferredHeight => m_fontSize * 1.2f;

        public void SetText(string sourceText) => text = sourceText;
        public void SetText(string sourceText, bool syncTextInputBox) => text = sourceText;
        public void SetText(string sourceText, float arg0) => text = Format(sourceText, arg0);
        public void SetText(string sourceText, float arg0, float arg1) => text = Format(sourceText, arg0, arg1);
        public void SetText(string sourceText, float arg0, float arg1, float arg2) => text = Format(sourceText, arg0, arg1, arg2);

        // Replaces {i} or {i:N} (N decimals) by the i-th argument.
        static string Format(string source, params float[] args) =>
            System.Text.RegularExpressions.Regex.Replace(source, @"\{(\d)(?::(\d))?\}", m =>
            {
                int i = m.Groups[1].Value[0] - '0';
                int decimals = m.Groups[2].Success ? m.Groups[2].Value[0] - '0' : 0;
                return i < args.Length ? args[i].ToString("F" + decimals, System.Globalization.CultureInfo.InvariantCulture) : m.Value;
            });

        /// <summary>
        /// Both overloads are empty here; TextMeshPro rebuilds the text's mesh and text info at
        /// once.
        /// </summary>
        public void ForceMeshUpdate()
        {
        }

        public void ForceMeshUpdate(bool ignoreActiveState, bool forceTextReparsing = false)
        {
        }

        internal override float PreferredSize(int axis) => axis == 0 ? preferredWidth : preferredHeight;
        internal override string Describe() => "text=\"" + m_text + "\"";
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
        [SerializeField]
        int m_SortingOrder;

        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
    }
}
