/*
 * Base asset for a minigame that reports its maximum mood gain.
 */
using UnityEngine;
using ELRENOR;

namespace ALSATO {
	public abstract class ResultGame : ScriptableObject {

		public abstract int GetMaxMoodGain();
		
	}
}
