// Stand-in for UnityEngine.Physics, RaycastHit and the 3D colliders (Box, Sphere, Capsule, Mesh as the box of its
// mesh bounds): raycasts test the live, enabled colliders' shapes in world space. It also sets the pointer's world
// hook (Camera.main ray: 3D colliders first, then 2D) and sends OnTriggerEnter/OnTriggerEnter2D once a frame when
// a trigger starts to overlap another collider (round shapes exactly, other shapes by their world boxes).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public abstract class Collider : Component
    {
        [SerializeField]
        internal bool m_Enabled = true;
        [SerializeField]
        internal bool m_IsTrigger;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
        /// <summary>
        /// Computed whether or not the collider is enabled; Unity's bounds is an empty box for a
        /// disabled collider or an inactive object.
        /// </summary>
        public Bounds bounds => Renderer.ToWorld(transform, LocalBounds());

        static Collider() => Physics.Hook();

        internal abstract Bounds LocalBounds();
        internal virtual float WorldRadius => 0f;

        /// <summary>Local-space ray test: distance along the unit direction and the surface normal; the origin inside misses.</summary>
        internal abstract bool LocalRaycast(Vector3 o, Vector3 d, out float t, out Vector3 n);

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            Transform tr = transform;
            Vector3 o = tr.InverseTransformPoint(ray.origin);
            Vector3 d = tr.InverseTransformPoint(ray.origin + ray.direction) - o;
            float k = d.magnitude;
            if (k == 0f || !LocalRaycast(o, d / k, out float t, out Vector3 n) || t / k > maxDistance)
            {
                return false;
            }
            Vector3 s = tr.lossyScale;
            hitInfo = new RaycastHit
            {
                collider = this,
                distance = t / k,
                point = tr.TransformPoint(o + d / k * t),
                normal = tr.TransformDirection(new Vector3(n.x / s.x, n.y / s.y, n.z / s.z)).normalized,
            };
            return true;
        }

        internal static bool Box(Bounds b, Vector3 o, Vector3 d, out float t, out Vector3 n)
        {
            n = Vector3.zero;
            if (!b.IntersectRay(new Ray(o, d), out t) || t < 0f || b.Contains(o))
            {
                return false;
            }
            Vector3 p = o + d * t - b.center;
            int axis = 0;
            for (int i = 1; i < 3; i++)
            {
                if (Mathf.Abs(p[i]) / Mathf.Max(b.extents[i], 1e-9f) > Mathf.Abs(p[axis]) / Mathf.Max(b.extents[axis], 1e-9f))
                {
                    axis = i;
                }
            }
            n[axis] = Mathf.Sign(p[axis]);
            return true;
        }

        internal static bool Sphere(Vector3 o, Vector3 d, Vector3 c, float r, out float t)
        {
            Vector3 oc = o - c;
            float b = Vector3.Dot(oc, d), q = oc.sqrMagnitude - r * r, h = b * b - q;
            t = -b - Mathf.Sqrt(Mathf.Max(h, 0f));
            return q > 0f && h >= 0f && t >= 0f;
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField]
        internal Vector3 m_Center;
        [SerializeField]
        internal Vector3 m_Size = Vector3.one;

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 size { get => m_Size; set => m_Size = value; }

        internal override Bounds LocalBounds() => new Bounds(m_Center, m_Size);
        internal override bool LocalRaycast(Vector3 o, Vector3 d, out float t, out Vector3 n) => Box(LocalBounds(), o, d, out t, out n);
    }

    public class MeshCollider : Collider
    {
        [SerializeField]
        internal Mesh m_Mesh;

        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }

        internal override Bounds LocalBounds() => m_Mesh != null ? m_Mesh.bounds : new Bounds(Vector3.zero, Vector3.zero);
        /// <summary>
        /// The hit normal is that of the struck face of the bounds box, not of the mesh triangle
        /// that Unity's mesh collider would report.
        /// </summary>
        internal override bool LocalRaycast(Vector3 o, Vector3 d, out float t, out Vector3 n) => Box(LocalBounds(), o, d, out t, out n);
    }

    public class SphereCollider : Collider
    {
        [SerializeField]
        internal Vector3 m_Center;
        [SerializeField]
        internal float m_Radius = 0.5f;

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public float radius { get => m_Radius; set => m_Radius = value; }

        internal override Bounds LocalBounds() => new Bounds(m_Center, Vector3.one * 2f * m_Radius);

        internal override float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return m_Radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }

        /// <summary>
        /// The test runs in the collider's local space, so a non-uniform lossy scale stretches the
        /// sphere into an ellipsoid for raycasts, while Unity keeps it a sphere whose radius is
        /// scaled by the largest axis, as WorldRadius does here for triggers.
        /// </summary>
        internal override bool LocalRaycast(Vector3 o, Vector3 d, out float t, out Vector3 n)
        {
            bool hit = Sphere(o, d, m_Center, m_Radius, out t);
            n = (o + d * t - m_Center).normalized;
            return hit;
        }
    }

    /// <summary>
    /// Raycasts against this capsule also run in local space, so a non-uniform scale stretches it,
    /// unlike Unity, which keeps the caps round; triggers test it only by its world box.
    /// </summary>
    public class CapsuleCollider : Collider
    {
        [SerializeField]
        internal Vector3 m_Center;
        [SerializeField]
        internal float m_Radius = 0.5f;
        [SerializeField]
        internal float m_Height = 2f;
        [SerializeField]
        internal int m_Direction = 1;

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public float radius { get => m_Radius; set => m_Radius = value; }
        public float height { get => m_Height; set => m_Height = value; }
        public int direction { get => m_Direction; set => m_Direction = value; }

        Vector3 Axis
        {
            get
            {
                Vector3 a = Vector3.zero;
                a[m_Direction] = Mathf.Max(0f, m_Height / 2f - m_Radius);
                return a;
            }
        }

        internal override Bounds LocalBounds()
        {
            Vector3 size = Vector3.one * 2f * m_Radius;
            size[m_Direction] = Mathf.Max(m_Height, 2f * m_Radius);
            return new Bounds(m_Center, size);
        }

        // Ray against the cylinder between the two cap centres, then against the nearer cap's sphere.
        internal override bool LocalRaycast(Vector3 o, Vector3 d, out float t, out Vector3 n)
        {
            Vector3 a = m_Center - Axis, ba = 2f * Axis, oa = o - a;
            float baba = Vector3.Dot(ba, ba), bard = Vector3.Dot(ba, d), baoa = Vector3.Dot(ba, oa);
            float y0 = baba > 0f ? Mathf.Clamp01(baoa / baba) : 0f;
            bool hit = false;
            t = 0f;
            if ((oa - ba * y0).sqrMagnitude > m_Radius * m_Radius)
            {
                float qa = baba - bard * bard, qb = baba * Vector3.Dot(oa, d) - baoa * bard;
                float qc = baba * oa.sqrMagnitude - baoa * baoa - m_Radius * m_Radius * baba, h = qb * qb - qa * qc;
                if (baba > 0f && qa > 1e-9f && h >= 0f)
                {
                    t = (-qb - Mathf.Sqrt(h)) / qa;
                    float y = baoa + t * bard;
                    hit = t >= 0f && y > 0f && y < baba;
                }
                if (!hit)
                {
                    float ts = float.PositiveInfinity;
                    foreach (Vector3 c in new[] { a, a + ba })
                    {
                        if (Sphere(o, d, c, m_Radius, out float tc) && tc < ts)
                        {
                            ts = tc;
                        }
                    }
                    hit = !float.IsPositiveInfinity(ts);
                    t = hit ? ts : 0f;
                }
            }
            Vector3 p = o + d * t - a;
            n = (p - ba * (baba > 0f ? Mathf.Clamp01(Vector3.Dot(p, ba) / baba) : 0f)).normalized;
            return hit;
        }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        static readonly HashSet<(Component, Component)> touching3D = new HashSet<(Component, Component)>();
        static readonly HashSet<(Component, Component)> touching2D = new HashSet<(Component, Component)>();

        static bool hooked;

        /// <summary>Called when the first collider is made: from then on taps reach colliders and triggers are checked.</summary>
        internal static void Hook()
        {
            if (hooked)
            {
                return;
            }
            hooked = true;
            Pointer.WorldRaycast = Pick;
            Player.Systems += SendTriggers;
            Player.ResetHooks += () =>
            {
                touching3D.Clear();
                touching2D.Clear();
            };
        }

        internal static List<T> Live<T>(int layerMask) where T : Component =>
            Player.FindObjects(typeof(T), false).Cast<T>().Where(c => (1 << c.gameObject.layer & layerMask) != 0
                && ((c as Collider)?.m_Enabled ?? (c as Collider2D).m_Enabled)).ToList();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            bool any = false;
            foreach (Collider c in Live<Collider>(layerMask))
            {
                if (c.Raycast(ray, out RaycastHit h, maxDistance) && (!any || h.distance <= hitInfo.distance))
                {
                    hitInfo = h;
                    any = true;
                }
            }
            return any;
        }

        /// <summary>The pointer's world hook: the nearest 3D collider under the screen point, else the nearest 2D one.</summary>
        static GameObject Pick(Vector2 screenPoint)
        {
            Camera cam = Camera.main;
            if (cam == null)
            {
                return null;
            }
            Ray ray = cam.ScreenPointToRay(screenPoint);
            int mask = cam.cullingMask & DefaultRaycastLayers;
            if (Raycast(ray, out RaycastHit hit, cam.farClipPlane, mask))
            {
                return hit.collider.gameObject;
            }
            return Collider2D.Pick(ray, cam.farClipPlane, mask)?.gameObject;
        }

        static void SendTriggers()
        {
            // Unlike Unity, trigger messages are sent with no Rigidbody or Rigidbody2D on either
            // object, and only the entering message is sent: there is no OnTriggerStay or
            // OnTriggerExit.
            Contacts(Live<Collider>(-1), touching3D, "OnTriggerEnter", c => c.m_IsTrigger, c => c.bounds, c => c.WorldRadius);
            Contacts(Live<Collider2D>(-1), touching2D, "OnTriggerEnter2D", c => c.m_IsTrigger, c => c.FlatBounds, c => c.WorldRadius);
        }

        /// <summary>Sends the message to both sides of each pair, with a trigger, that starts to overlap this frame.</summary>
        static void Contacts<T>(List<T> all, HashSet<(Component, Component)> touching, string message, Func<T, bool> trigger, Func<T, Bounds> box, Func<T, float> round) where T : Component
        {
            var now = new List<(Component, Component)>();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    T a = all[i], b = all[j];
                    if ((trigger(a) || trigger(b)) && a.gameObject != b.gameObject && Overlap(box(a), round(a), box(b), round(b)))
                    {
                        now.Add(touching.Contains((b, a)) ? (b, a) : (a, b));
                    }
                }
            }
            var entered = now.Where(p => !touching.Contains(p)).ToList();
            touching.Clear();
            touching.UnionWith(now);
            foreach ((Component a, Component b) in entered)
            {
                if (a != null && b != null)
                {
                    a.gameObject.SendMessage(message, b, SendMessageOptions.DontRequireReceiver);
                    b.gameObject.SendMessage(message, a, SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        // A round shape (radius > 0) is a ball at its box's centre; two boxes overlap when they intersect.
        static bool Overlap(Bounds a, float ra, Bounds b, float rb)
        {
            if (ra > 0f && rb > 0f)
            {
                return (a.center - b.center).sqrMagnitude <= (ra + rb) * (ra + rb);
            }
            if (ra > 0f || rb > 0f)
            {
                Bounds box = ra > 0f ? b : a;
                Vector3 c = ra > 0f ? a.center : b.center, lo = box.min, hi = box.max;
                var q = new Vector3(Mathf.Clamp(c.x, lo.x, hi.x), Mathf.Clamp(c.y, lo.y, hi.y), Mathf.Clamp(c.z, lo.z, hi.z));
                return (q - c).sqrMagnitude <= Mathf.Max(ra, rb) * Mathf.Max(ra, rb);
            }
            return a.Intersects(b);
        }
    }
}
