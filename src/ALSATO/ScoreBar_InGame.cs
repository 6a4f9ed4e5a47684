/*
 * The score bar of the shift: its fill follows the score up to the score of the level's last star, the mark of each
 * star shows once its score is reached, and the mouse icon once the mouse is found. The hearts a customer pays at the
 * till fly to it and are scored on arrival.
 */
using DG.Tweening;
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;

namespace ALSATO
{
    public class ScoreBar_InGame : MonoBehaviour
    {
        [SerializeField] Image fill;
        [SerializeField] GameObject[] reachedStars = new GameObject[0];
        [SerializeField] GameObject mouseFound;
        [SerializeField] float fillDuration = 0.5f;
        [Tooltip("A heart a customer pays at the till, flown from the customer to the bar, which scores it on arrival")]
        [SerializeField] VFXMovingUI heartPrefab;

        CustomerLevel level;
        int nextStar;

        public RectTransform FillRectTransform => fill ? fill.rectTransform : null;

        void OnEnable()
        {
            GameEventSystem.Events.customerStationaryCheckout.AddListener(FlyHearts, this);
        }

        void OnDisable()
        {
            GameEventSystem.UnregisterFromAllEvents(this);
        }

        void FlyHearts(Customer customer)
        {
            Vector3 from = PlaneProj.GetMainCamera().WorldToScreenPoint(customer.transformCached.position);
            for (int i = customer.mood.GetCurrentMood(); i > 0; i--)
            {
                VFXMovingUI heart = Instantiate(heartPrefab, transform.parent);
                heart.transform.position = from;
                heart.Init(from, transform.position, GameEventSystem.Events.checkoutHeartReachedScore);
            }
        }

        public void InitWithLevel(CustomerLevel customerLevel)
        {
            level = customerLevel;
            nextStar = 0;
            if (fill)
            {
                fill.fillAmount = 0;
            }
            foreach (GameObject star in reachedStars)
            {
                star.SetActive(false);
            }
            if (mouseFound)
            {
                mouseFound.SetActive(false);
            }
        }

        public void AnimateForScore(int score)
        {
            if (!level)
            {
                return;
            }
            if (fill)
            {
                fill.DOFillAmount(ScoreRatio(level, score), fillDuration);
            }
            for (; nextStar < level.GetStarsCount() && score >= level.GetStarsScore(nextStar); ++nextStar)
            {
                if (nextStar < reachedStars.Length)
                {
                    reachedStars[nextStar].SetActive(true);
                }
            }
        }

        public void AnimateMouseFound()
        {
            if (mouseFound)
            {
                mouseFound.SetActive(true);
            }
        }

        // The score as a part of the last star's score.
        public static float ScoreRatio(CustomerLevel level, int score)
        {
            int stars = level.GetStarsCount();
            int max = stars > 0 ? level.GetStarsScore(stars - 1) : 0;
            return max > 0 ? Mathf.Clamp01(score / (float)max) : 0f;
        }
    }
}
