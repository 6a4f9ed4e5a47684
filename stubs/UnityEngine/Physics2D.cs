// Stand-in for UnityEngine.Collider2D and its shapes (Box, Circle, Polygon, Capsule): each tests a world point
// against its real shape (transform position, rotation and scale) in the x-y plane. Physics picks them for the
// pointer and checks their trigger contacts.
namespace UnityEngine
{
    public enum CapsuleDirection2D { Vertical, Horizontal }

    public abstract class Collider2D : Component
    {
        [SerializeField]
        internal bool m_Enabled = true;
        [SerializeField]
        internal bool m_IsTrigger;
        [SerializeField]
        internal Vector2 m_Offset;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
        public Vector2 offset { get => m_Offset; set => m_Offset = value; }
        public Bounds bounds => Renderer.ToWorld(transform, LocalBounds());

        static Collider2D() => Physics.Hook();

        internal abstract Bounds LocalBounds();
        internal virtual float WorldRadius => 0f;

        /// <summary>Point test in the collider's local x-y plane.</summary>
        internal abstract bool ContainsLocal(Vector2 p);

        /// <summary>Whether the shape contains the world point (x, y), taken at the depth of the collider.</summary>
        public bool OverlapPoint(Vector2 point) =>
            ContainsLocal(transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z)));

        // The world box flattened on z, for overlap tests in the plane.
        internal Bounds FlatBounds
        {
            get
            {
                Bounds b = bounds;
                return new Bounds(new Vector3(b.center.x, b.center.y, 0f), new Vector3(b.size.x, b.size.y, 0f));
            }
        }

        /// <summary>The nearest collider whose shape the ray crosses, each at the depth of its own transform.</summary>
        internal static Collider2D Pick(Ray ray, float maxDistance, int layerMask)
        {
            Collider2D best = null;
            float bestT = maxDistance;
            foreach (Collider2D c in Physics.Live<Collider2D>(layerMask))
            {
                Vector3 p = c.transform.position;
                if (Mathf.Abs(ray.direction.z) < 1e-6f)
                {
                    continue;
                }
                float t = (p.z - ray.origin.z) / ray.direction.z;
                if (t >= 0f && t <= bestT && c.ContainsLocal(c.transform.InverseTransformPoint(ray.GetPoint(t))))
                {
                    best = c;
                    bestT = t;
                }
            }
            return best;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField]
        internal Vector2 m_Size = Vector2.one;

        public Vector2 size { get => m_Size; set => m_Size = value; }

        internal override Bounds LocalBounds() => new Bounds(m_Offset, m_Size);
        internal override bool ContainsLocal(Vector2 p) => Mathf.Abs(p.x - m_Offset.x) <= m_Size.x / 2f && Mathf.Abs(p.y - m_Offset.y) <= m_Size.y / 2f;
    }

    public class CircleCollider2D : Collider2D
    {
        [SerializeField]
        internal float m_Radius = 0.5f;

        public float radius { get => m_Radius; set => m_Radius = value; }

        internal override Bounds LocalBounds() => new Bounds(m_Offset, Vector2.one * 2f * m_Radius);

        // The engine scales a circle by the larger of its x and y scales.
        internal override float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return m_Radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
            }
        }

        internal override bool ContainsLocal(Vector2 p)
        {
            Vector2 d = (Vector2)transform.TransformPoint(p) - (Vector2)transform.TransformPoint(m_Offset);
            return d.magnitude <= WorldRadius;
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        [SerializeField]
        internal Vector2[] m_Points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };

        public Vector2[] points { get => (Vector2[])m_Points.Clone(); set => m_Points = (Vector2[])value.Clone(); }

        internal override Bounds LocalBounds()
        {
            var b = new Bounds(m_Points.Length > 0 ? m_Points[0] + m_Offset : m_Offset, Vector3.zero);
            foreach (Vector2 p in m_Points)
            {
                b.Encapsulate(p + m_Offset);
            }
            return b;
        }

        // Even-odd rule.
        internal override bool ContainsLocal(Vector2 p)
        {
            bool inside = false;
            p -= m_Offset;
            for (int i = 0, j = m_Points.Length - 1; i < m_Points.Length; j = i++)
            {
                Vector2 a = m_Points[i], b = m_Points[j];
                if (a.y > p.y != b.y > p.y && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x)
                {
                    inside = !inside;
                }
            }
            return inside;
        }
    }

    public class CapsuleCollider2D : Collider2D
    {
        [SerializeField]
        internal Vector2 m_Size = new Vector2(0.5f, 1f);
        [SerializeField]
        internal CapsuleDirection2D m_Direction;

        public Vector2 size { get => m_Size; set => m_Size = value; }
        public CapsuleDirection2D direction { get => m_Direction; set => m_Direction = value; }

        internal override Bounds LocalBounds() => new Bounds(m_Offset, m_Size);

        // Within the radius of the segment between the two end-circle centres.
        internal override bool ContainsLocal(Vector2 p)
        {
            bool vertical = m_Direction == CapsuleDirection2D.Vertical;
            float r = (vertical ? m_Size.x : m_Size.y) / 2f, half = Mathf.Max(0f, (vertical ? m_Size.y : m_Size.x) / 2f - r);
            Vector2 q = p - m_Offset;
            Vector2 onAxis = vertical ? new Vector2(0f, Mathf.Clamp(q.y, -half, half)) : new Vector2(Mathf.Clamp(q.x, -half, half), 0f);
            return (q - onAxis).magnitude <= r;
        }
    }
}
