// Temporary: declared by another stand-in; delete on merge. Placeholders so that this branch builds before the
// UI and rendering stand-ins land: ScrollRect's vertical position and Material's float properties by id.

namespace UnityEngine.UI
{
    public class ScrollRect : EventSystems.UIBehaviour
    {
        public float verticalNormalizedPosition { get; set; }
    }
}
