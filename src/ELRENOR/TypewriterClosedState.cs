/*
 * Animator state behaviour that tells a CinePopupWindow on the animated object when its closed
 * state begins and when it ends.
 */
using UnityEngine;

namespace ELRENOR
{
    public class TypewriterClosedState : StateMachineBehaviour
    {
        private BaseWindow cineWindow;

        override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Cached on enter so that exit notifies the same component. If there is no
            // CinePopupWindow, both notifications are skipped.
            cineWindow = animator.gameObject.GetComponent<CinePopupWindow>();
            if (cineWindow)
            {
                cineWindow.OnClosing();
            }
        }

        override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if(cineWindow)
            {
                cineWindow.OnClosed();
            }
        }
    }
}
