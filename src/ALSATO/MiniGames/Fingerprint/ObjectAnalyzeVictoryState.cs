/*
 * Victory animator state for object analysis: entering it calls the window's OnGameCompleted, and
 * leaving it calls OnGameFinished, so completion comes before finish.
 */
using UnityEngine;

namespace ALSATO.MiniGames.Fingerprint
{
    public class ObjectAnalyzeVictoryState : ObjectAnalyzeMinigameState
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
