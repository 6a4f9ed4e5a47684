/*
 * Calls OnGameCompleted when the victory state is entered and OnGameFinished when it is left.
 */
using UnityEngine;

namespace ALSATO.MiniGames.Footprint
{
    public class FootprintVictoryState : FootprintMinigameState
    {
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            _context.OnGameFinished(false);
        }

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            _context.OnGameCompleted();
        }
    }
}
