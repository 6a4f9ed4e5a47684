/*
 * On-screen gauge of an objective, popped from its prefab when the objective starts: it fills with
 * the progress, shows the description for a while, and at the end shows success or failure and
 * closes itself, unless it is shared by the members of a composite objective.
 */
using System.Collections;
using DG.Tweening;
using ELRENOR;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ALSATO
{
    public class ObjectiveGauge : ELRENORMono
    {
        [SerializeField] Image fill;
        [SerializeField] Image icon;
        [SerializeField] TextMeshProUGUI descriptionText;
        [SerializeField] GameObject descriptionPanel;
        [SerializeField] GameObject successObject;
        [SerializeField] GameObject failureObject;
        [SerializeField] float descriptionDuration = 3f;
        [SerializeField] float closeDelay = 1.5f;

        /// <summary>
        /// Resets the gauge for a newly started objective. The icon is replaced only when the
        /// objective has a description sprite, the fill starts empty and both end markers are
        /// hidden.
        /// </summary>
        public void Init(BaseObjective objective, string description)
        {
            if (icon && objective.descriptionSprite)
            {
                icon.sprite = objective.descriptionSprite;
            }
            SetDescription(description);
            SetProgress(0f);
            SetActive(successObject, false);
            SetActive(failureObject, false);
        }

        public void SetDescription(string description)
        {
            if (descriptionText)
            {
                // A null or empty description gives empty text without a localization lookup.
                descriptionText.text = string.IsNullOrEmpty(description) ? "" : Localization.Localize(description);
            }
        }

        public void LaunchShowDescriptionForAWhile()
        {
            // A coroutine cannot start on an inactive object, so an inactive gauge skips the timed
            // display.
            if (descriptionPanel && gameObject.activeInHierarchy)
            {
                StartCoroutine(ShowDescription());
            }
        }

        IEnumerator ShowDescription()
        {
            descriptionPanel.SetActive(true);
            // Each call runs its own coroutine. When calls overlap, the earliest one to end hides
            // the panel.
            yield return new WaitForSeconds(descriptionDuration);
            descriptionPanel.SetActive(false);
        }

        public void SetProgress(float progress)
        {
            if (fill)
            {
                // Out-of-range values are clamped. For example, 1.3 fills fully and -0.2 empties.
                fill.fillAmount = Mathf.Clamp01(progress);
            }
        }

        public void PlayProgressAnimation()
        {
            // Completing any running tween first puts the scale back at its end value, so the new
            // punch starts from the rest scale.
            transform.DOKill(true);
            transform.DOPunchScale(Vector3.one * 0.1f, 0.3f, 10);
        }

        public void End(bool success, bool partOfComposite)
        {
            SetActive(successObject, success);
            SetActive(failureObject, !success);
            if (!partOfComposite)
            {
                // A gauge shared by a composite objective stays for the other members. Otherwise
                // it is destroyed after closeDelay, which leaves the success or failure marker
                // visible meanwhile.
                Destroy(gameObject, closeDelay);
            }
        }

        /// <summary>
        /// Any end marker missing from the prefab is skipped.
        /// </summary>
        static void SetActive(GameObject go, bool active)
        {
            if (go)
            {
                go.SetActive(active);
            }
        }
    }
}
