// Stand-in for the UI Extensions' RectTransformExtension: the anchored position that puts one rectangle's centre on
// another's, whatever their parents.
namespace UnityEngine.UI.Extensions
{
    public static class RectTransformExtension
    {
        public static Vector2 switchToRectTransform(this RectTransform from, RectTransform to)
        {
            Vector3 centre = from.TransformPoint(from.rect.center);
            Vector3 wanted = to.parent != null ? to.parent.InverseTransformPoint(centre) : centre;
            Vector3 current = to.localPosition + to.localRotation * Vector3.Scale(to.localScale, to.rect.center);
            return to.anchoredPosition + (Vector2)(wanted - current);
        }
    }
}
