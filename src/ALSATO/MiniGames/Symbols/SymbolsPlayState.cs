/*
 * Play-state behaviour for the symbols window. Its TriggerVictory stops the window's timer and
 * sets the animator's victory trigger.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace ALSATO.MiniGames.Symbols
{

    public class SymbolsPlayState : SymbolsMinigameState
    {
        private void TriggerVictory(Animator animator)
        {
            _context.StopUpdate();
            animator.SetTrigger("victory");
        }

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            var preset = _context.currentPreset;
        }
    }
}
