/*
 * The ghost of the score bar: a second fill that catches up with the score after a delay.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace ALSATO
{
    public class ScoreBar_Ghost : MonoBehaviour
    {
        [SerializeField] Image fill;
        [SerializeField] float delay = 0.6f;
        [SerializeField] float duration = 0.4f;

        CustomerLevel level;

        public void InitWithLevel(CustomerLevel customerLevel)
        {
            level = customerLevel;
            if (fill)
            {
                fill.DOKill();
                fill.fillAmount = 0;
            }
        }

        public void AnimateForScore(int score)
        {
            if (level && fill)
            {
                fill.DOKill();
                fill.DOFillAmount(ScoreBar_InGame.ScoreRatio(level, score), duration).SetDelay(delay);
            }
        }
    }
}
