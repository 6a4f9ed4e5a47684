/*
 * Calls OnGameCompleted when the victory state is entered and OnGameFinished when it is left, so
 * completion comes before finishing.
 */
using UnityEngine;

namespace ALSATO.MiniGames.Chromatography
{
    public class ChromatographyVictoryState : ChromatographyMinigameState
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
