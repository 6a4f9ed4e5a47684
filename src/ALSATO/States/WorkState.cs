/*
 * A character works on a button: workStarting, then the work animation for its duration in level time (and the
 * gesture game it started, to its end), then workFinished, on which the button gives its result.
 */
using System.Collections;
using ALSATO.StateParams;
using ELRENOR;

namespace ALSATO.States
{
    public class WorkState<T> : CharacterState where T : GameButton
    {
        protected WorkStateParam<T> myParam;

        public override void begin()
        {
            base.begin();
            myParam = baseParam as WorkStateParam<T>;
            StartCoroutine(Work());
        }

        IEnumerator Work()
        {
            T button = myParam.button;
            TimedAnimation animation = myParam.timedAnimation;
            SimpleGame played = null;
            GameEventSystem.Events.simpleGameStarted.AddListener(game => played = game, this);
            GameEventSystem.Events.simpleGameFinished.AddListener(game => played = null, this);

            GameEventSystem.Events.workStarting.Invoke(button);
            _context.Character.work = true;
            if (animation.HasClip() || animation.duration > 0)
            {
                animation.StartPlayOn(_context.Character, button.transformCached.position);
                yield return new WaitForDurationInLevel(animation.duration);
                yield return animation.Stop(_context.Character);
            }
            // The gesture game that the work started (a customer's service) is played to its end first.
            yield return new UnityEngine.WaitWhile(() => played);
            GameEventSystem.UnregisterFromAllEvents(this);
            _context.Character.work = false;
            GameEventSystem.Events.workFinished.Invoke(button);
        }

        public override void end()
        {
            base.end();
            GameEventSystem.UnregisterFromAllEvents(this);
            _context.Character.work = false;
        }

        public override void OnSelected()
        {
        }

        public override void OnDeselected()
        {
        }
    }
}
