/*
 * Inspector hint on an anchor reference field: the icon its points are drawn with (or the method giving it), how
 * many points it may hold, the constraints on placing them, and an optional method saying when it is shown.
 */
using UnityEngine;

namespace ALSATO
{
    public class AnchorRefAttribute : PropertyAttribute
    {
        public readonly string conditionFunction;
        public string iconName;
        public string iconNameFunction;
        public int maxCount = -1;
        public bool constrainOnX;
        public bool hideForward;
        public bool mustBeOnNavmesh;

        public AnchorRefAttribute(string conditionFunction = null)
        {
            this.conditionFunction = conditionFunction;
        }
    }
}
