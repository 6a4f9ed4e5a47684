// Stand-in for the engine's art assets (Texture, Texture2D, RenderTexture, Sprite, Font, Material): blank
// placeholders that keep their name and size; nothing is drawn. ImageConversion.LoadImage reads a PNG's size.
// A Material keeps the property values set on it (floats, colours, textures).
using System;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
    public enum SpriteMeshType { FullRect, Tight }

    public class Texture : Object
    {
        [SerializeField]
        internal int m_Width = 100;
        [SerializeField]
        internal int m_Height = 100;

        public virtual int width { get => m_Width; set => m_Width = value; }
        public virtual int height { get => m_Height; set => m_Height = value; }
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D()
        {
        }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            m_Width = width;
            m_Height = height;
        }

        public static Texture2D whiteTexture => new Texture2D(4, 4) { m_Name = "white" };
        public static Texture2D blackTexture => new Texture2D(4, 4) { m_Name = "black" };

        public void SetPixels(Color[] colors) => pixels = (Color[])colors.Clone();
        public Color[] GetPixels() => pixels ?? new Color[m_Width * m_Height];
        public void SetPixel(int x, int y, Color color) => GetPixelsForWrite()[y * m_Width + x] = color;
        /// <summary>
        /// Out-of-range coordinates give Color.clear here, while Unity clamps or repeats them by
        /// the texture's wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) => pixels == null || x < 0 || y < 0 || x >= m_Width || y >= m_Height ? Color.clear : pixels[y * m_Width + x];

        Color[] GetPixelsForWrite() => pixels ?? (pixels = new Color[m_Width * m_Height]);

        /// <summary>
        /// Apply does nothing here; in Unity it uploads the changed pixels to the graphics card.
        /// </summary>
        public void Apply()
        {
        }

        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false)
        {
        }

        /// <summary>Copies a rectangle of the active render target (the screen when none); nothing is drawn, so it reads blank pixels.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            int w = RenderTexture.active != null ? RenderTexture.active.width : Screen.width;
            int h = RenderTexture.active != null ? RenderTexture.active.height : Screen.height;
            if (source.xMin < 0 || source.yMin < 0 || source.xMax > w || source.yMax > h || destX < 0 || destY < 0
                || destX + (int)source.width > m_Width || destY + (int)source.height > m_Height)
            {
                Debug.LogError("Trying to read pixel out of bounds");
                return;
            }
            Color[] p = GetPixelsForWrite();
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    p[(destY + y) * m_Width + destX + x] = Color.clear;
                }
            }
        }

        public bool Resize(int width, int height)
        {
            m_Width = width;
            m_Height = height;
            pixels = null;
            return true;
        }
    }

    public static class ImageConversion
    {
        /// <summary>Takes the size of a PNG; other data keeps the texture's size. No pixel is decoded.</summary>
        public static bool LoadImage(this Texture2D tex, byte[] data) => LoadImage(tex, data, false);

        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable)
        {
            if (data == null || data.Length < 24)
            {
                return false;
            }
            if (data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                tex.m_Width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
                tex.m_Height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            }
            // Data that is not a PNG still gives true and keeps the old size, where Unity returns
            // false for data it cannot load.
            return true;
        }

        /// <summary>
        /// Gives an empty array, unlike Unity, which returns the encoded image.
        /// </summary>
        public static byte[] EncodeToPNG(this Texture2D tex) => new byte[0];
    }

    public class RenderTexture : Texture
    {
        public RenderTexture()
        {
        }

        public RenderTexture(int width, int height, int depth)
        {
            m_Width = width;
            m_Height = height;
        }

        public static RenderTexture active { get; set; }

        /// <summary>
        /// Create always reports success and Release does nothing, as no GPU texture exists here.
        /// </summary>
        public bool Create() => true;

        public void Release()
        {
        }
    }

    public class Sprite : Object
    {
        [SerializeField]
        internal Texture2D m_Texture;
        [SerializeField]
        internal Rect m_Rect = new Rect(0, 0, 100, 100);
        [SerializeField]
        internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        [SerializeField]
        internal float m_PixelsPerUnit = 100f;

        public Texture2D texture => m_Texture ?? (m_Texture = new Texture2D((int)m_Rect.width, (int)m_Rect.height) { m_Name = m_Name });
        public Rect rect => m_Rect;
        public Rect textureRect => m_Rect;
        public Vector2 pivot => Vector2.Scale(m_Pivot, m_Rect.size);
        public float pixelsPerUnit => m_PixelsPerUnit;
        public bool packed => false;
        public Vector4 border => Vector4.zero;
        public Bounds bounds => new Bounds((Vector2.one * 0.5f - m_Pivot) * m_Rect.size / m_PixelsPerUnit, m_Rect.size / m_PixelsPerUnit);

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight) =>
            new Sprite { m_Texture = texture, m_Rect = rect, m_Pivot = pivot, m_PixelsPerUnit = pixelsPerUnit, m_Name = texture?.name ?? "" };
    }

    public class Font : Object
    {
        public Font()
        {
        }

        public Font(string name)
        {
            m_Name = name;
        }

        public Material material { get; set; }
        public int fontSize => 16;
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here, while Unity's Shader.Find gives null for a shader it
        /// cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { m_Name = name };
        public static int PropertyToID(string name) => name.GetHashCode() & 0x7fffffff;
    }

    public class Material : Object
    {
        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            m_Name = source.name;
            m_Shader = source.m_Shader;
            m_Values = source.m_Values.Copy();
        }

        public Material()
        {
        }

        [SerializeField]
        internal Shader m_Shader;
        // Property values by id (Shader.PropertyToID), kept in a serialized list so that Instantiate copies them.
        [SerializeField]
        internal ShaderValues m_Values = new ShaderValues();
        static readonly int colorId = Shader.PropertyToID("_Color"), mainTexId = Shader.PropertyToID("_MainTex");

        public Shader shader { get => m_Shader; set => m_Shader = value; }
        public Color color { get => HasProperty(colorId) ? GetColor(colorId) : Color.white; set => SetColor(colorId, value); }
        public Texture mainTexture { get => m_Values.GetTexture(mainTexId); set => m_Values.SetTexture(mainTexId, value); }

        public bool HasProperty(int nameID) => m_Values.Has(nameID);
        public float GetFloat(int nameID) => m_Values.Get(nameID).x;
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public void SetFloat(int nameID, float value) => m_Values.Set(nameID, new Vector4(value, 0f, 0f, 0f));
        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public Color GetColor(int nameID) => m_Values.Get(nameID);
        public void SetColor(int nameID, Color value) => m_Values.Set(nameID, value);
    }
}
