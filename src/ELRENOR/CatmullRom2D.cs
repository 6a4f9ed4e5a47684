/*
 * Uniform Catmull-Rom spline math for 2D points and floats. It gives the position, first and
 * second derivatives, curvature, and a change in t for a world-space step. Each segment runs from
 * p1 at t 0 to p2 at t 1, while p0 and p3 set the tangents. The derivative helpers feed both the
 * distance conversion and the curvature.
 */
using UnityEngine;

namespace ELRENOR
{
	public static class CatmullRom2D
	{
		/// <summary>
		/// Returns spline value, 't' is within [0,1]
		/// </summary>
		public static Vector2 Get(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3, float t)
		{
			// Nested form of the cubic; with floats 0, 1, 2, 3 at t 0.5 both inner terms are 0,
			// giving 0.5·(2 + 0.5·2) = 1.5.
			return 0.5f * (2f * p1 + t * ((p2 - p0) + t * ((2f * p0 - 5f * p1 + 4f * p2 - p3) + t * (3f * (p1 - p2) + p3 - p0))));
		}

		public static float Get(float p0, float p1, float p2, float p3, float t)
		{
			return 0.5f * (2f * p1 + t * ((p2 - p0) + t*((2f * p0 - 5f * p1 + 4f * p2 - p3) + t * (3f * (p1 - p2) + p3 - p0))));
		}

		public static Vector2 Get(ref Vector2 p0, ref Vector2 p1, ref Vector2 p2, ref Vector2 p3, float t)
		{
			return 0.5f * (2f * p1 + t * ((p2 - p0) + t * ((2f * p0 - 5f * p1 + 4f * p2 - p3) + t * (3f * (p1 - p2) + p3 - p0))));
		}

		public static Vector2 GetFirstDerivative(ref Vector2 P0, ref Vector2 P1, ref Vector2 P2, ref Vector2 P3, float t)
		{
			// At t 0 this is (P2 - P0)/2 and at t 1 it is (P3 - P1)/2, so neighbouring segments
			// meet with matching tangents.
			return 0.5f * (-P0 + P2 + 2 * (2 * P0 - 5 * P1 + 4 * P2 - P3) * t + 3 * (-P0 + 3 * P1 - 3 * P2 + P3) * t * t);
		}

		public static Vector2 GetSecondDerivative(ref Vector2 P0, ref Vector2 P1, ref Vector2 P2, ref Vector2 P3, float t)
		{
			return 0.5f * (2 * (2 * P0 - 5 * P1 + 4 * P2 - P3) + 6 * (-P0 + 3 * P1 - 3 * P2 + P3) * t);
		}

		/// <summary>
		/// Treats the curve as straight near t: the change in t is the distance divided by the
		/// speed |dP/dt|, so distance 2 at speed 4 gives 0.5.
		/// </summary>
		public static float WorldDistanceToSplineDistance(Vector2 P0, Vector2 P1, Vector2 P2, Vector2 P3, float t, float worldDistance)
		{
			Vector2 currentDerivative = GetFirstDerivative(ref P0, ref P1, ref P2, ref P3, t);
			float currentDerivativeMag = currentDerivative.magnitude;
			// A magnitude is never negative and Mathf.Sign(0) is 1, so zero speed becomes Epsilon
			// and the result becomes very large.
			if (Mathf.Abs(currentDerivativeMag) < float.Epsilon)
				currentDerivativeMag = float.Epsilon * Mathf.Sign(currentDerivativeMag);
			return worldDistance / currentDerivativeMag;
		}

		//curvature of spline at t
		private static float sqr(float v)
		{
			return v * v;
		}

		public static float GetCurvature(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3, float t)
		{
			Vector2 d1 = GetFirstDerivative(ref p0, ref p1, ref p2, ref p3, t);
			Vector2 d2 = GetSecondDerivative(ref p0, ref p1, ref p2, ref p3, t);
			float div = d1.magnitude;
			// A stationary point has no defined curvature and reports float.MaxValue.
			if (div < Mathf.Epsilon)
				return float.MaxValue;
			div = div * div * div;

			// The square root of a square is the absolute value of the 2D cross product of the two
			// derivatives, divided by the speed cubed.
			return Mathf.Sqrt(sqr(d2.y * d1.x - d2.x * d1.y)) / div;
		}
	}
}
