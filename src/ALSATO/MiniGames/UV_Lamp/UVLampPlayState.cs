/*
 * Play-state behaviour for the UV-lamp window. Its TriggerVictory stops the window's timer and
 * sets the animator's victory trigger.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;

namespace ALSATO.MiniGames.UV_Lamp
{
    public class UVLampPlayState : UVLampMinigameState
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
