/*
 * Moves a transform toward a target at a constant speed while keeping its z. Because this is a
 * struct, callers must call it on a stored field; a copy keeps its own target.
 */
using UnityEngine;
using ELRENOR;

namespace ALSATO {
	[System.Serializable]
	public struct MiniGameCursor {

		[SerializeField]
		Transform transform;
		[SerializeField]
		float speed;

		Vector3 target;

		public void Init() {
			if (!transform) return;
			target = transform.position;
		}


		public void SetTargetPosition(Vector3 position) {
			target = position;
			target.z = transform.position.z;
		}

		public void Update(float deltaTime) {
			if (!transform) return;
			Vector3 init = transform.position;
			Vector3 diff = target - init;
			float dist = diff.magnitude;
			// Movement stops within 0.01 of the target.
			if(dist < 0.01f) return;

			diff /= dist;
			float move = speed * deltaTime;

			// When the step would overshoot, the transform snaps to the target; for example, speed
			// 5 with a 0.1 s frame gives 0.5, which is more than a distance of 0.3.
			if(move > dist) {
				transform.position = target;
			} else {
				transform.position = init + diff*move;
			}
		}

		public void SetDirectPosition(Vector3 point) {
			point.z = transform.position.z;
			transform.position = point;
		}

	}
}
