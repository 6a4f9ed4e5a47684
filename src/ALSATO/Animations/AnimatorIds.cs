/*
 * Animator parameters the game's own effects trigger.
 */
using UnityEngine;

namespace ALSATO.Animations
{
    public static class AnimatorIds
    {
        public static readonly int mistake = Animator.StringToHash("mistake");
    }
}
