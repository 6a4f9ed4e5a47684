/*
 * Play-phase animator state for the chromatography window. TriggerVictory stops the window's
 * updates and sets the animator's victory trigger.
 */
using DG.Tweening;
using ALSATO.Animations;
using ELRENOR;
using UnityEngine;

namespace ALSATO.MiniGames.Chromatography
{
    public class ChromatographyPlayState : ChromatographyMinigameState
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
