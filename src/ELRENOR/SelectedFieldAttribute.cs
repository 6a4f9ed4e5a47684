/*
 * Marks a field that applies only when the [FieldSelector] field of the same object shares a flag with mask (-1:
 * always).
 */
using UnityEngine;

namespace ELRENOR
{
    public class SelectedFieldAttribute : PropertyAttribute
    {
        public readonly int mask;

        public SelectedFieldAttribute(int mask)
        {
            this.mask = mask;
        }
    }
}
