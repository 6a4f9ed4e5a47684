/*
 * A range of int values, both ends included; Value is a random value within it.
 */
using System;

namespace ELRENOR
{
    [Serializable]
    public struct MinMaxRangeInt
    {
        public int min;
        public int max;

        public int Value => UnityEngine.Random.Range(min, max + 1);
    }
}
