/*
 * Shows a tutorial hint on a CanvasGroup that fades out when asked and fades back in after
 * reapparitionTime seconds, until it is completely disabled. With forceFirstAnimation, a fade
 * request waits for the first animation clip to finish playing, and in that case the fade itself
 * is instant.
 */
using System.Collections;
using DG.Tweening;
using ELRENOR;
using ELRENOR.Tutorial;
using UnityEngine;
using UnityEngine.Serialization;

namespace ALSATO
{
    [RequireComponent(typeof(CanvasGroup))]
    public class MinigameAdditionalTutorial : MonoBehaviour
    {
        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private Animator animator;
        
        [SerializeField] private float reapparitionTime = 5f;

        /// <summary>
        /// Built once in Awake, so changing reapparitionTime later has no effect on the delay.
        /// </summary>
        private YieldInstruction waitForReapparition;
        private bool disabled;
        [SerializeField] private bool forceFirstAnimation;
        private float animationTime;
        /// <summary>
        /// Only cleared by CompletelyDisable(MiniGame), so once a fade has waited, later fades also
        /// run with zero duration.
        /// </summary>
        private bool hasWait;
        private void Awake()
        {
            if (!animator)
            {
                animator = GetComponentInChildren<Animator>();
            }
            if (!canvasGroup)
            {
                canvasGroup = GetComponent<CanvasGroup>();
            }
            waitForReapparition = new WaitForSeconds(reapparitionTime);
            if (forceFirstAnimation)
                animationTime = animator.runtimeAnimatorController.animationClips[0].averageDuration;
        }

        private void Update()
        {
            if (animationTime > 0)
                animationTime -= Time.deltaTime;
        }

        private void FadeIn()
        {
            if (animator)
            {
                // Rebinding restarts the animator from its default state each time the hint
                // reappears.
                animator.Rebind();
            }
            canvasGroup.DOFade(1, 0.5f);
        }

        public void StartFadeOut()
        {
            this.StopAllCoroutines();
            StartCoroutine(WaitBeforeFade());
        }
        
        private void FadeOut(bool immediate)
        {
            canvasGroup.DOFade(0, immediate?0f:0.5f);
            if (!disabled)
            {
                StartCoroutine(DelayedFadeIn());
            }
        }

        private IEnumerator WaitBeforeFade()
        {
            while (animationTime > 0)
            {
                if (!hasWait)
                {
                    hasWait = true;
                }
                yield return null;
            }
            // An instant fade when the hint had to wait, otherwise a 0.5 second fade.
            FadeOut(hasWait);
        }
        
        private IEnumerator DelayedFadeIn()
        {
            yield return waitForReapparition;
            FadeIn();
        }

        public void CompletelyDisable(MiniGame game)
        {
            this.StopAllCoroutines();
            // Clearing the wait state makes the final fade a normal 0.5 second fade with no
            // waiting; disabled then prevents any reappearance.
            hasWait = false;
            animationTime = 0;
            CompletelyDisable();
        }
        
        public void CompletelyDisable()
        {
            disabled = true;
            StartFadeOut();
        }
    }
}
