/*
 * Victory state for the puzzle: entering it calls OnGameCompleted on the window, and leaving it
 * calls OnGameFinished.
 */
using UnityEngine;

namespace ALSATO.MiniGames.Puzzle
{
    public class PuzzleVictoryState : PuzzleState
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
