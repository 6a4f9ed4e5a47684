/*
 * Animator state behaviour for a tray item's deleted state, whose exit override only forwards to
 * the base implementation.
 */
using UnityEngine;
using UnityEngine.Animations;

namespace ALSATO
{
	public class TrayItemDeletedState : StateMachineBehaviour
	{

		public TrayItemUI parentItem;

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, AnimatorControllerPlayable controller)
		{
			base.OnStateExit(animator, stateInfo, layerIndex, controller);
		}
	}
}
