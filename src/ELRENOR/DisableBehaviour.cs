/*
 * Animator state behaviour that deactivates the animator's whole GameObject as soon as the state
 * is entered.
 */
using UnityEngine;

namespace ELRENOR
{
	public class DisableBehaviour : StateMachineBehaviour
	{
		override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			animator.gameObject.SetActive(false);
		}
	}
}
