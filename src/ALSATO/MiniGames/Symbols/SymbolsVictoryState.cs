/*
 * Entering the victory state marks the symbols game completed; leaving it runs the window's finish
 * path, which scores and closes.
 */
using ELRENOR;

namespace ALSATO.MiniGames.Symbols
{
    public class SymbolsVictoryState : SymbolsMinigameState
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
