// Stand-in for UnityEngine.Renderer, SpriteRenderer, MeshRenderer, SkinnedMeshRenderer, MeshFilter, Mesh and
// MaterialPropertyBlock: they keep their materials, property blocks, sorting, blend-shape weights and mesh data, and
// give real bounds; show names a mesh renderer's mesh; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Serializable]
    internal class ShaderValue
    {
        public int id;
        public Vector4 vector;
        public Texture texture;
    }

    /// <summary>Shader property values by id (floats in x, colours and vectors whole, textures apart).</summary>
    [Serializable]
    internal class ShaderValues
    {
        public List<ShaderValue> items = new List<ShaderValue>();

        ShaderValue Find(int id, bool add)
        {
            ShaderValue v = items.FirstOrDefault(i => i.id == id);
            if (v == null && add)
            {
                items.Add(v = new ShaderValue { id = id });
            }
            return v;
        }

        internal bool Has(int id) => Find(id, false) != null;
        internal Vector4 Get(int id) => Find(id, false)?.vector ?? Vector4.zero;
        internal void Set(int id, Vector4 value) => Find(id, true).vector = value;
        internal Texture GetTexture(int id) => Find(id, false)?.texture;
        internal void SetTexture(int id, Texture value) => Find(id, true).texture = value;
        internal ShaderValues Copy() => new ShaderValues { items = items.Select(i => new ShaderValue { id = i.id, vector = i.vector, texture = i.texture }).ToList() };
    }

    public class MaterialPropertyBlock
    {
        internal ShaderValues values = new ShaderValues();

        public void SetFloat(int nameID, float value) => values.Set(nameID, new Vector4(value, 0f, 0f, 0f));
        public void SetColor(int nameID, Color value) => values.Set(nameID, value);
        public void SetTexture(int nameID, Texture value) => values.SetTexture(nameID, value);
        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
        public float GetFloat(int nameID) => values.Get(nameID).x;
        public Color GetColor(int nameID) => values.Get(nameID);
        public Texture GetTexture(int nameID) => values.GetTexture(nameID);
    }

    public class Renderer : Component
    {
        [SerializeField]
        internal bool m_Enabled = true;
        [SerializeField]
        internal Material[] m_Materials = { new Material { m_Name = "Default-Material" } };
        [SerializeField]
        internal int m_SortingOrder;
        [SerializeField]
        internal string m_SortingLayerName = "Default";
        ShaderValues block;
        bool ownsMaterial;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
        public string sortingLayerName { get => m_SortingLayerName; set => m_SortingLayerName = value; }

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set
            {
                if (m_Materials.Length == 0)
                {
                    m_Materials = new Material[1];
                }
                m_Materials[0] = value;
                ownsMaterial = false;
            }
        }

        /// <summary>The renderer's own copy of its shared material, made on first use as the engine does.</summary>
        public Material material
        {
            get
            {
                Material shared = sharedMaterial;
                if (!ownsMaterial && shared != null)
                {
                    sharedMaterial = new Material(shared) { m_Name = shared.name + " (Instance)" };
                    ownsMaterial = true;
                }
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                ownsMaterial = true;
            }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties) => block = properties?.values.Copy();

        public void GetPropertyBlock(MaterialPropertyBlock dest) => dest.values = block?.Copy() ?? new ShaderValues();

        internal virtual Bounds LocalBounds() => new Bounds(Vector3.zero, Vector3.zero);

        /// <summary>World-space box around the renderer's local bounds.</summary>
        public Bounds bounds => ToWorld(transform, LocalBounds());

        internal static Bounds ToWorld(Transform t, Bounds local)
        {
            Vector3 min = local.min, max = local.max;
            var b = new Bounds(t.TransformPoint(min), Vector3.zero);
            for (int i = 1; i < 8; i++)
            {
                b.Encapsulate(t.TransformPoint(new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z)));
            }
            return b;
        }
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField]
        internal Sprite m_Sprite;
        [SerializeField]
        internal Color m_Color = Color.white;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Color color { get => m_Color; set => m_Color = value; }

        internal override Bounds LocalBounds() => m_Sprite != null ? m_Sprite.bounds : base.LocalBounds();
        internal override string Describe() => m_Enabled && m_Sprite != null ? "sprite=" + m_Sprite.name + (m_Color == Color.white ? "" : FormattableString.Invariant($" color={m_Color.r:0.##},{m_Color.g:0.##},{m_Color.b:0.##},{m_Color.a:0.##}")) : null;
    }

    public class MeshRenderer : Renderer
    {
        internal override Bounds LocalBounds()
        {
            Mesh m = GetComponent<MeshFilter>()?.sharedMesh;
            return m != null ? m.bounds : base.LocalBounds();
        }

        internal override string Describe() => m_Enabled && GetComponent<MeshFilter>()?.sharedMesh is Mesh m ? "mesh=" + m.name : null;
    }

    public class SkinnedMeshRenderer : Renderer
    {
        [SerializeField]
        internal Mesh m_Mesh;
        [SerializeField]
        internal List<float> m_BlendShapeWeights = new List<float>();

        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }

        public float GetBlendShapeWeight(int index) => index >= 0 && index < m_BlendShapeWeights.Count ? m_BlendShapeWeights[index] : 0f;

        public void SetBlendShapeWeight(int index, float value)
        {
            if (m_Mesh == null || index < 0 || index >= m_Mesh.blendShapeCount)
            {
                Debug.LogError("SetBlendShapeWeight: blend shape index " + index + " is out of range on " + name);
                return;
            }
            while (m_BlendShapeWeights.Count <= index)
            {
                m_BlendShapeWeights.Add(0f);
            }
            m_BlendShapeWeights[index] = value;
        }

        internal override Bounds LocalBounds() => m_Mesh != null ? m_Mesh.bounds : base.LocalBounds();
        internal override string Describe() => m_Enabled && m_Mesh != null ? "mesh=" + m_Mesh.name : null;
    }

    public class MeshFilter : Component
    {
        [SerializeField]
        internal Mesh m_Mesh;
        bool ownsMesh;

        public Mesh sharedMesh
        {
            get => m_Mesh;
            set
            {
                m_Mesh = value;
                ownsMesh = false;
            }
        }

        /// <summary>The filter's own copy of its shared mesh, made on first use as the engine does.</summary>
        public Mesh mesh
        {
            get
            {
                if (!ownsMesh && m_Mesh != null)
                {
                    m_Mesh = (Mesh)Cloner.CloneAsset(m_Mesh);
                    ownsMesh = true;
                }
                return m_Mesh;
            }
            set
            {
                m_Mesh = value;
                ownsMesh = true;
            }
        }
    }

    public class Mesh : Object
    {
        [SerializeField]
        internal Vector3[] m_Vertices = new Vector3[0];
        [SerializeField]
        internal int[] m_Triangles = new int[0];
        [SerializeField]
        internal Vector2[] m_Uv = new Vector2[0];
        [SerializeField]
        internal Vector3[] m_Normals = new Vector3[0];
        [SerializeField]
        internal Bounds m_Bounds;
        [SerializeField]
        internal int m_BlendShapeCount;

        /// <summary>Setting the vertices recomputes the bounds, as the engine does.</summary>
        public Vector3[] vertices
        {
            get => (Vector3[])m_Vertices.Clone();
            set
            {
                m_Vertices = (Vector3[])value.Clone();
                RecalculateBounds();
            }
        }

        /// <summary>
        /// Unity recalculates the bounds when triangles are assigned and rejects indices that point
        /// past the vertex array. This setter only copies the array, so the bounds stay as they
        /// were, and a bad index fails later, for instance with an index exception in
        /// RecalculateNormals.
        /// </summary>
        public int[] triangles { get => (int[])m_Triangles.Clone(); set => m_Triangles = (int[])value.Clone(); }
        public Vector2[] uv { get => (Vector2[])m_Uv.Clone(); set => m_Uv = (Vector2[])value.Clone(); }
        public Vector3[] normals { get => (Vector3[])m_Normals.Clone(); set => m_Normals = (Vector3[])value.Clone(); }
        public Bounds bounds { get => m_Bounds; set => m_Bounds = value; }
        public int blendShapeCount => m_BlendShapeCount;

        public void RecalculateBounds()
        {
            m_Bounds = new Bounds(m_Vertices.Length > 0 ? m_Vertices[0] : Vector3.zero, Vector3.zero);
            foreach (Vector3 v in m_Vertices)
            {
                m_Bounds.Encapsulate(v);
            }
        }

        /// <summary>Each vertex normal is the sum of its triangles' area-weighted normals, normalized.</summary>
        public void RecalculateNormals()
        {
            m_Normals = new Vector3[m_Vertices.Length];
            for (int i = 0; i + 2 < m_Triangles.Length; i += 3)
            {
                int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
                Vector3 n = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                m_Normals[a] += n;
                m_Normals[b] += n;
                m_Normals[c] += n;
            }
            for (int i = 0; i < m_Normals.Length; i++)
            {
                m_Normals[i] = m_Normals[i].normalized;
            }
        }
    }
}
