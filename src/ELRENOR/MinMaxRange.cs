/*
 * A range of float values.
 */
using System;

namespace ELRENOR
{
    [Serializable]
    public struct MinMaxRange
    {
        public float min;
        public float max;
    }
}
