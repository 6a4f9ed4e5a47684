/*
 * Base of a mini-game's Animator states: the window hands itself to every state of its gameplay Animator.
 */
using UnityEngine;

namespace ALSATO.MiniGames
{
    public abstract class BaseMinigameState<TWindow> : StateMachineBehaviour where TWindow : MiniGameWindow
    {
        protected TWindow _context;

        public void SetContext(TWindow context)
        {
            _context = context;
        }
    }
}
