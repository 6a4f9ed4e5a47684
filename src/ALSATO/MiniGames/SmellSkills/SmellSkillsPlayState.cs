/*
 * Play state for smell skills; entering it does nothing, and TriggerVictory stops the window's
 * updates and then sets the animator's "victory" trigger.
 */
using UnityEngine;
using ELRENOR.Core;
using UnityEngine.UI;

namespace ALSATO.MiniGames.SmellSkills
{
    public class SmellSkillsPlayState : SmellSkillsMinigameState
    {
        private void TriggerVictory(Animator animator)
        {
            _context.StopUpdate();
            animator.SetTrigger("victory");
        }

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {

        }
    }
}
