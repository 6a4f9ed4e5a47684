/*
 * Animator state for the lock-picking play phase, with a helper that freezes updates and fires the
 * victory trigger.
 */
using UnityEngine;

namespace ALSATO.MiniGames.LockPicking
{
	public class LockPickingPlayState : LockPickingMinigameState
	{
		override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			var preset = _context.currentPreset;
		}
		
		private void TriggerVictory(Animator animator)
		{
			_context.StopUpdate();
			animator.SetTrigger("victory");
		}
	}
}
