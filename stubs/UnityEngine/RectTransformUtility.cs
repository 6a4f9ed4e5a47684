// Stand-in for UnityEngine.RectTransformUtility: maps screen points onto a RectTransform's plane and back. A null
// camera means a screen-space canvas, whose world units are screen pixels.
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);

        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector2.zero;
            Ray ray = cam == null ? new Ray(new Vector3(screenPoint.x, screenPoint.y, -1000f), Vector3.forward) : cam.ScreenPointToRay(screenPoint);
            Vector3 normal = rect.rotation * Vector3.back;
            float d = Vector3.Dot(ray.direction, normal);
            if (Mathf.Abs(d) < 1e-6f)
            {
                return false;
            }
            worldPoint = ray.GetPoint(Vector3.Dot(rect.position - ray.origin, normal) / d);
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out Vector3 world))
            {
                return false;
            }
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) => RectangleContainsScreenPoint(rect, screenPoint, null);

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam) =>
            ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out Vector2 p) && rect.rect.Contains(p);

        // The camera that sees a UI object: none for a screen-space canvas, else the canvas's camera or the main one.
        internal static Camera CameraOf(Component c)
        {
            Canvas canvas = c.GetComponentInParent<Canvas>(true);
            if (canvas == null || canvas.rootCanvas.renderMode != RenderMode.WorldSpace)
            {
                return null;
            }
            return canvas.rootCanvas.worldCamera != null ? canvas.rootCanvas.worldCamera : Camera.main;
        }
    }
}
