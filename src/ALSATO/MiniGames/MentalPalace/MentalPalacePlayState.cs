/*
 * Entering the play state starts Play on the window itself, so coroutines stopped on the window
 * stop the reveal too.
 */
using UnityEngine;

namespace ALSATO.MiniGames.MentalPalace
{
	public class MentalPalacePlayState : MentalPalaceMinigameState
	{
		override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			_context.StartCoroutine(_context.Play());
		}
	}
}
