/*
 * Entering the victory state marks the UV game completed; leaving it runs the window's finish
 * path, which scores and closes.
 */
using ELRENOR;

namespace ALSATO.MiniGames.UV_Lamp
{
    public class UVLampVictoryState : UVLampMinigameState
    {
        public override void OnStateExit(UnityEngine.Animator animator, UnityEngine.AnimatorStateInfo stateInfo, int layerIndex)
        {
            _context.OnGameFinished();
        }

        public override void OnStateEnter(UnityEngine.Animator animator, UnityEngine.AnimatorStateInfo stateInfo, int layerIndex)
        {
            _context.OnGameCompleted();
        }
    }
}
