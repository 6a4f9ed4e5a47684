/*
 * Play-phase animator state for the footprint window. TriggerVictory stops its updates and sets
 * the victory trigger.
 */
using UnityEngine;

namespace ALSATO.MiniGames.Footprint
{
    public class FootprintPlayState : FootprintMinigameState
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
