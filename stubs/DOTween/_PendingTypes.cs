// Temporary: declared by another stand-in; delete on merge. Placeholders so that this branch builds before the
// UI and rendering stand-ins land: ScrollRect's vertical position and Material's float properties by id.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine.UI
{
    public class ScrollRect : EventSystems.UIBehaviour
    {
        public float verticalNormalizedPosition { get; set; }
    }
}

namespace UnityEngine
{
    public static class PendingMaterialFloats
    {
        static readonly ConditionalWeakTable<Material, Dictionary<int, float>> values = new ConditionalWeakTable<Material, Dictionary<int, float>>();

        public static float GetFloat(this Material m, int id) => values.GetOrCreateValue(m).TryGetValue(id, out float v) ? v : 0f;
        public static void SetFloat(this Material m, int id, float value) => values.GetOrCreateValue(m)[id] = value;
    }
}
