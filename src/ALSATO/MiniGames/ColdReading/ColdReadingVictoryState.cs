/*
 * Animator state for the cold reading victory phase, reporting to the shared context on entry and
 * exit.
 */
using UnityEngine;

namespace ALSATO.MiniGames.ColdReading
{
    public class ColdReadingVictoryState : ColdReadingMinigameState
    {
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Called on leaving the state, after OnGameCompleted ran on entry.
            _context.OnGameFinished(false);
        }

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            _context.OnGameCompleted();
        }
    }

}
