/*
 * Uniform Catmull-Rom spline math for 3D points and floats. It gives the position, first and
 * second derivatives, curvature, and a change in t for a world-space step. Each segment goes from
 * p1 at t 0 to p2 at t 1, with p0 and p3 shaping the tangents. The derivatives are shared by the
 * distance conversion and the curvature.
 */
using UnityEngine;

namespace ELRENOR
{
	public static class CatmullRom
	{
		/// <summary>
		/// Returns spline value, 't' is within [0,1]
		/// </summary>
		public static Vector3 Get(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
		{
			// Nested form of the cubic; t 0 returns p1 and t 1 returns p2.
			return 0.5f * (2f * p1 + t * ((p2 - p0) + t * ((2f * p0 - 5f * p1 + 4f * p2 - p3) + t * (3f * (p1 - p2) + p3 - p0))));
		}

		public static float Get(float p0, float p1, float p2, float p3, float t)
		{
			return 0.5f * (2f * p1 + t * ((p2 - p0) + t*((2f * p0 - 5f * p1 + 4f * p2 - p3) + t * (3f * (p1 - p2) + p3 - p0))));
		}

		public static Vector3 Get(ref Vector3 p0, ref Vector3 p1, ref Vector3 p2, ref Vector3 p3, float t)
		{
			return 0.5f * (2f * p1 + t * ((p2 - p0) + t * ((2f * p0 - 5f * p1 + 4f * p2 - p3) + t * (3f * (p1 - p2) + p3 - p0))));
		}

		public static Vector3 GetFirstDerivative(ref Vector3 P0, ref Vector3 P1, ref Vector3 P2, ref Vector3 P3, float t)
		{
			// At t 1 the terms reduce to (P3 - P1)/2, which equals the next segment's tangent at
			// its start.
			return 0.5f * (-P0 + P2 + 2 * (2 * P0 - 5 * P1 + 4 * P2 - P3) * t + 3 * (-P0 + 3 * P1 - 3 * P2 + P3) * t * t);
		}

		public static Vector3 GetSecondDerivative(ref Vector3 P0, ref Vector3 P1, ref Vector3 P2, ref Vector3 P3, float t)
		{
			// Linear in t, because the second derivative of a cubic is a line.
			return 0.5f * (2 * (2 * P0 - 5 * P1 + 4 * P2 - P3) + 6 * (-P0 + 3 * P1 - 3 * P2 + P3) * t);
		}

		/// <summary>
		/// Linear estimate of how far t moves for a world distance, using the speed at t only; it
		/// is accurate only for small steps.
		/// </summary>
		public static float WorldDistanceToSplineDistance(Vector3 P0, Vector3 P1, Vector3 P2, Vector3 P3, float t, float worldDistance)
		{
			Vector3 currentDerivative = GetFirstDerivative(ref P0, ref P1, ref P2, ref P3, t);
			float currentDerivativeMag = currentDerivative.magnitude;
			// Zero speed is replaced by Epsilon, since Mathf.Sign(0) is 1, so the step comes out
			// very large instead of dividing by zero.
			if (Mathf.Abs(currentDerivativeMag) < float.Epsilon)
				currentDerivativeMag = float.Epsilon * Mathf.Sign(currentDerivativeMag);
			return worldDistance / currentDerivativeMag;
		}

		//curvature of spline at t
		private static float sqr(float v)
		{
			return v * v;
		}

		public static float GetCurvature(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
		{
			Vector3 d1 = GetFirstDerivative(ref p0, ref p1, ref p2, ref p3, t);
			Vector3 d2 = GetSecondDerivative(ref p0, ref p1, ref p2, ref p3, t);
			float div = d1.magnitude;
			// At zero speed the curvature is undefined and float.MaxValue is returned.
			if (div < Mathf.Epsilon)
				return float.MaxValue;
			div = div * div * div;

			// The three squared terms are the components of the cross product d1 × d2, so this is
			// |d1 × d2| / |d1|³.
			return Mathf.Sqrt(
				sqr(d2.z * d1.y - d2.y * d1.z) + 
				sqr(d2.x * d1.z - d2.z * d1.x) +
				sqr(d2.y * d1.x - d2.x * d1.y)) / div;
		}
	}
}
