/*
 * Bounds the values of a MinMaxRange or MinMaxRangeInt field.
 */
using UnityEngine;

namespace ELRENOR
{
    public class MinMaxRangeAttribute : PropertyAttribute
    {
        public readonly float minLimit;
        public readonly float maxLimit;

        public MinMaxRangeAttribute(float minLimit, float maxLimit)
        {
            this.minLimit = minLimit;
            this.maxLimit = maxLimit;
        }
    }
}
