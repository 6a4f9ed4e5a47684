/*
 * Deactivates its own GameObject as soon as the component wakes.
 */
using UnityEngine;

namespace ELRENOR
{
	class AutoDeactivation : MonoBehaviour
	{
		private void Awake()
		{
			gameObject.SetActive(false);
		}
	}
}
