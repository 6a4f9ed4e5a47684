/*
 * Helpers on vectors and floats: near-zero and near-equal tests, and moves between the x-y plane and space.
 */
using UnityEngine;

namespace ELRENOR
{
    public static class Vector2Extensions
    {
        public static bool IsZero(float value) => Mathf.Abs(value) < Mathf.Epsilon;

        public static bool IsAlmost(this float value, float other) => Mathf.Approximately(value, other);

        public static Vector2 FromXY(this Vector3 vector) => new Vector2(vector.x, vector.y);

        public static Vector3 ToXY(this Vector2 vector, float z) => new Vector3(vector.x, vector.y, z);
    }
}
