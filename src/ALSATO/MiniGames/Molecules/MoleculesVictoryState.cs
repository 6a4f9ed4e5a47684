/*
 * Victory animator state for molecules: entering it calls OnGameCompleted on the window, and
 * leaving it calls OnGameFinished.
 */
using UnityEngine;

namespace ALSATO.MiniGames.Molecules
{
    public class MoleculesVictoryState : MoleculesMinigameState
    {
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            _context.OnGameFinished();
        }

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            _context.OnGameCompleted();
        }
    }
}
