/*
 * Drives a single mole's animation and reports its state to its ChallengeWhackAMole. The clicked
 * flag makes the mole ignore clicks once it is found or hiding. The hidden flag turns on only when
 * the hide or found animation has played out, or at once on FastHide, so the parent counts the
 * mole as visible until then. Show starts a SelfHide timer. Both the timer and a click tell the
 * parent via OnMoleStartsHiding and start WaitForEndOdAnimation. SetParentChallenge must run
 * before Show, Hide or a click, because all of them use parentChallenge.
 */
using System.Collections;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;

namespace ALSATO.Challenges
{
    public class Mole : ELRENORMono
    {
        [SerializeField, NotNull] protected Animator myAnimator;
        [SerializeField] protected Pointable myPointable;

        protected ChallengeWhackAMole parentChallenge;

        protected static int showTriggerHash = Animator.StringToHash("Show");
        protected static int hideTriggerHash = Animator.StringToHash("Hide");
        protected static int foundTriggerHash = Animator.StringToHash("Found");
        protected static int fastHideTriggerHash = Animator.StringToHash("FastHide");

        protected bool clicked;
        protected bool hidden;

        protected Coroutine selfHideCoroutine;
        protected Coroutine waitForEndOdAnimationCoroutine;

        public void SetParentChallenge(ChallengeWhackAMole challenge)
        {
            parentChallenge = challenge;
        }

        public void FastHide()
        {
            // Setting clicked here too means a fast-hidden mole ignores clicks until Show clears
            // the flag.
            clicked = true;
            hidden = true;
            myAnimator.SetTrigger(fastHideTriggerHash);
        }

        public void Show()
        {
            clicked = false;
            hidden = false;
            myAnimator.SetTrigger(showTriggerHash);
            SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<SoundParameters>.Instance.mousePopsSFX,
                ScriptableObjectSingleton<SoundParameters>.Instance.miniGameAMG);

            // Any earlier timer is stopped so that a mole shown again gets the full
            // delayBeforeMoleHide.
            if (selfHideCoroutine != null)
                StopCoroutine(selfHideCoroutine);

            selfHideCoroutine = StartCoroutine(SelfHide());

            // The pending wait from an earlier hide is stopped so that it cannot mark this newly
            // shown mole as hidden.
            if (waitForEndOdAnimationCoroutine != null)
                StopCoroutine(waitForEndOdAnimationCoroutine);
        }

        protected IEnumerator SelfHide()
        {
            // The delay is read from the parent each time and measured in level time.
            yield return new WaitForDurationInLevel(parentChallenge.delayBeforeMoleHide);
            Hide();
        }

        public void Hide()
        {
            clicked = true;
            // Setting clicked blocks a click from scoring while the hide animation plays.
            if (selfHideCoroutine != null)
            {
                StopCoroutine(selfHideCoroutine);
            }

            myAnimator.SetTrigger(hideTriggerHash);

            parentChallenge.OnMoleStartsHiding(this);

            if (waitForEndOdAnimationCoroutine != null)
                StopCoroutine(waitForEndOdAnimationCoroutine);

            waitForEndOdAnimationCoroutine = StartCoroutine(WaitForEndOdAnimation());
        }

        public bool IsHidden()
        {
            return hidden;
        }

        public void Onclicked()
        {
            // A second click, or a click on a hiding or hidden mole, scores nothing.
            if (clicked)
                return;
            
            clicked = true;
            
            if (selfHideCoroutine != null)
            {
                StopCoroutine(selfHideCoroutine);
            }

            myAnimator.SetTrigger(foundTriggerHash);

            parentChallenge.OnMoleStartsHiding(this);

            if (waitForEndOdAnimationCoroutine != null)
                StopCoroutine(waitForEndOdAnimationCoroutine);

            waitForEndOdAnimationCoroutine = StartCoroutine(WaitForEndOdAnimation());
            // Play found clip
            SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<SoundParameters>.Instance.mouseCatchedSFX, ScriptableObjectSingleton<SoundParameters>.Instance.miniGameAMG);
            // The parent listens for moleFound and scores one progress step.
            GameEventSystem.Events.moleFound.Invoke(transformCached);
        }

        protected IEnumerator WaitForEndOdAnimation()
        {
            // Wait for anim length
            yield return new WaitForSeconds(myAnimator.GetCurrentAnimatorStateInfo(0).length);
            // The wait length is taken from the animator state that is current when the coroutine
            // starts.
            hidden = true;
        }
    }
}
