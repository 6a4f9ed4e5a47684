/*
 * Box-selectable items with selected and pre-selected flags; Component.transform satisfies the
 * transform member.
 */
using UnityEngine.UI;

namespace UnityEngine.UI.Extensions{
    public interface IBoxSelectable{
        bool selected { get; set; }
        bool preSelected { get; set; }
        Transform transform { get; }
    }
}
