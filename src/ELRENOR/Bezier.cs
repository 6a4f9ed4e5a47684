/*
 * Evaluates quadratic and cubic Bézier curves for 2D and 3D points as weighted sums of the control
 * points, with u = 1 - t.
 */
using UnityEngine;

namespace ELRENOR
{
	public static class Bezier
	{
		public static Vector2 Bezier2(Vector2 P0, Vector2 P1, Vector2 P2, float t)
		{
			float u = 1 - t;
			float uu = u * u;
			// Example: P0 (0,0), P1 (1,2), P2 (2,0), t 0.5 gives 0.25·P0 + 0.5·P1 + 0.25·P2 =
			// (1,1).
			return P0 * uu + 2 * P1 * t * u + P2 * t * t;
		}

		public static Vector2 Bezier3(Vector2 P0, Vector2 P1, Vector2 P2, Vector2 P3, float t)
		{
			float u = 1 - t;
			float uu = u * u;
			float tt = t * t;
			// The weights sum to one, so t 0 returns P0 and t 1 returns P3.
			return P0 * uu * u + 3 * P1 * t * uu + 3 * P2 * tt * u + P3 * tt * t;
		}

		public static Vector3 Bezier2(Vector3 P0, Vector3 P1, Vector3 P2, float t)
		{
			float u = 1 - t;
			float uu = u * u;
			return P0 * uu + 2 * P1 * t * u + P2 * t * t;
		}

		public static Vector3 Bezier3(Vector3 P0, Vector3 P1, Vector3 P2, Vector3 P3, float t)
		{
			float u = 1 - t;
			float uu = u * u;
			float tt = t * t;
			return P0 * uu * u + 3 * P1 * t * uu + 3 * P2 * tt * u + P3 * tt * t;
		}
	}
}
