// Stand-in for UnityEngine.UI.Mask and RectMask2D: nothing is clipped on screen, but a pointer only reaches a graphic
// under a mask where the point lies inside the mask's rectangle.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Mask : UIBehaviour
    {
        [SerializeField]
        bool m_ShowMaskGraphic = true;

        public bool showMaskGraphic { get => m_ShowMaskGraphic; set => m_ShowMaskGraphic = value; }
        public RectTransform rectTransform => transform as RectTransform;

        public virtual bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera) =>
            !isActiveAndEnabled || RectTransformUtility.RectangleContainsScreenPoint(rectTransform, sp, eventCamera);

        // Whether a screen point reaches the object through every enabled mask on it and above it.
        internal static bool Reaches(GameObject go, Vector2 screenPoint)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                foreach (Component c in t.GetComponents<Component>())
                {
                    if ((c is Mask || c is RectMask2D) && ((Behaviour)c).isActiveAndEnabled && t is RectTransform rt
                        && !RectTransformUtility.RectangleContainsScreenPoint(rt, screenPoint, RectTransformUtility.CameraOf(c)))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class RectMask2D : UIBehaviour
    {
        public RectTransform rectTransform => transform as RectTransform;
        public virtual bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera) =>
            !isActiveAndEnabled || RectTransformUtility.RectangleContainsScreenPoint(rectTransform, sp, eventCamera);
    }
}
