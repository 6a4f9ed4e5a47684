// Stand-in for UnityEngine.Camera: orthographic and perspective projection between world, viewport and screen
// points for real; nothing is drawn.
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    [System.Serializable]
    public struct LayerMask
    {
        int m_Mask;

        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };
        public static int GetMask(params string[] layerNames) => layerNames.Aggregate(0, (m, n) => m | 1 << NameToLayer(n));
        /// <summary>
        /// This stub knows only Default, Ignore Raycast and UI. Any other name gives -1, even the
        /// built-in TransparentFX and Water layers, which Unity maps to 1 and 4.
        /// </summary>
        public static int NameToLayer(string layerName) => layerName == "UI" ? 5 : layerName == "Default" ? 0 : layerName == "Ignore Raycast" ? 2 : -1;
        /// <summary>
        /// Layer 2 gives an empty string in this stub, although NameToLayer maps "Ignore Raycast"
        /// to it; Unity returns "Ignore Raycast" for layer 2.
        /// </summary>
        public static string LayerToName(int layer) => layer == 5 ? "UI" : layer == 0 ? "Default" : "";
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// New cameras are orthographic in this stub; in Unity a new camera uses perspective
        /// projection.
        /// </summary>
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public float depth;
        public int cullingMask = -1;
        public Rect rect = new Rect(0, 0, 1, 1);
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor = Color.black;
        public RenderTexture targetTexture;
        public bool allowHDR;
        public bool allowMSAA;
        float? m_Aspect;

        public static Camera main => allCameras.FirstOrDefault(c => c.CompareTag("MainCamera"));
        public static Camera current => null;
        public static Camera[] allCameras => Player.FindObjects(typeof(Camera), false).Cast<Camera>().Where(c => c.enabled).OrderBy(c => c.depth).ToArray();
        public static int allCamerasCount => allCameras.Length;

        public float aspect { get => m_Aspect ?? pixelWidth / (float)pixelHeight; set => m_Aspect = value; }
        public void ResetAspect() => m_Aspect = null;
        public Rect pixelRect { get => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); set => rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
        public int pixelWidth => Mathf.Max(1, (int)pixelRect.width);
        public int pixelHeight => Mathf.Max(1, (int)pixelRect.height);
        public int scaledPixelWidth => pixelWidth;
        public int scaledPixelHeight => pixelHeight;

        public Matrix4x4 worldToCameraMatrix => Matrix4x4.TRS(transform.position, transform.rotation, new Vector3(1, 1, -1)).inverse;
        public Matrix4x4 projectionMatrix => orthographic
            ? Matrix4x4.Ortho(-orthographicSize * aspect, orthographicSize * aspect, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane)
            : Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);

        // Camera space: x right, y up, z forward (distance in front of the camera).
        Vector3 ToCamera(Vector3 world) => Quaternion.Inverse(transform.rotation) * (world - transform.position);
        Vector3 FromCamera(Vector3 local) => transform.position + transform.rotation * local;

        float HalfHeight(float z) => orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 c = ToCamera(position);
            float h = HalfHeight(c.z);
            if (h == 0f)
            {
                return new Vector3(0.5f, 0.5f, c.z);
            }
            return new Vector3(0.5f + c.x / (2f * h * aspect), 0.5f + c.y / (2f * h), c.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float h = HalfHeight(position.z);
            return FromCamera(new Vector3((position.x - 0.5f) * 2f * h * aspect, (position.y - 0.5f) * 2f * h, position.z));
        }

        public Vector3 ViewportToScreenPoint(Vector3 p)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + p.x * r.width, r.y + p.y * r.height, p.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 p)
        {
            Rect r = pixelRect;
            return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));
        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));

        public Ray ViewportPointToRay(Vector3 position)
        {
            if (orthographic)
            {
                Vector3 o = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
                return new Ray(o, transform.forward);
            }
            Vector3 far = ViewportToWorldPoint(new Vector3(position.x, position.y, 1f));
            return new Ray(transform.position, (far - transform.position).normalized);
        }

        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewportPoint(position));

        /// <summary>
        /// This does nothing in this stub; in Unity it renders the camera once.
        /// </summary>
        public void Render()
        {
        }

        // A camera drawing on part of the screen only (letterbox or pillarbox) shows that part.
        internal override string Describe() => rect != new Rect(0, 0, 1, 1)
            ? System.FormattableString.Invariant($"rect={rect.x:0.###} {rect.y:0.###} {rect.width:0.###} {rect.height:0.###}") : null;
    }
}
