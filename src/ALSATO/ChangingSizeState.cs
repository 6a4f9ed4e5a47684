/*
 * Animator state behaviour that, on entering its state, derives a size value from the state's
 * normalized time and playback direction. It sets the pause menu alpha to 0 while that value is
 * above zero, and to 1 otherwise.
 */
using ELRENOR;
using UnityEngine;

namespace ALSATO
{
	public class ChangingSizeState : StateMachineBehaviour 
	{
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			OnSizeChange(stateInfo);
		}

		public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}
		
		private static void OnSizeChange(AnimatorStateInfo stateInfo)
		{
			// Clamped to 0..1 and inverted when playing forward. Entering forward at time 0 gives
			// 1, which sets the alpha to 0.
			float sizeValue = Mathf.Clamp01(stateInfo.normalizedTime);
			if(stateInfo.speed>0.0)
				sizeValue = 1-sizeValue;

			if(sizeValue>0.0f) GameEventSystem.Events.pauseMenuAlpha.Invoke(0);
			else GameEventSystem.Events.pauseMenuAlpha.Invoke(1);

			Debug.Log(sizeValue);
		}

	}
}
