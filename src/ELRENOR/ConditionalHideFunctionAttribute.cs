/*
 * Marks a field shown in the inspector only when the named bool method of its object returns true; hide chooses
 * between hiding and disabling it otherwise.
 */
using UnityEngine;

namespace ELRENOR
{
    public class ConditionalHideFunctionAttribute : PropertyAttribute
    {
        public readonly string methodName;
        public readonly bool hide;

        public ConditionalHideFunctionAttribute(string methodName, bool hide)
        {
            this.methodName = methodName;
            this.hide = hide;
        }
    }
}
