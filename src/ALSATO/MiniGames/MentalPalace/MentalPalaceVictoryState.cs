/*
 * Victory state: entering it reports completion, and leaving it finishes and closes the game, tied
 * to the animator state's lifetime.
 */
using UnityEngine;

namespace ALSATO.MiniGames.MentalPalace
{
	public class MentalPalaceVictoryState : MentalPalaceMinigameState
	{
		override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			_context.OnGameFinished();
		}

		override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			_context.OnGameCompleted();
		}
	}
}
