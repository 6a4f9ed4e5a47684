/*
 * Base of the end-of-level popups. Initialize (called by the opener) reads the level's saved result and saves it
 * merged with the shift just played; once open, FillScore shows the score and the stars obtained. The buttons call
 * OnContinuePressed (back to the world map) and OnRestartPressed.
 */
using System.Collections;
using ALSATO.LevelScheduling;
using ELRENOR;
using TMPro;
using UnityEngine;

namespace ALSATO
{
    public abstract class ResultScreenPopup : PopupBaseWindow
    {
        [SerializeField] TextMeshProUGUI scoreText;
        [SerializeField] GameObject[] stars = new GameObject[0];
        [SerializeField] float starDelay = 0.4f;

        protected bool hadCompletedObjective;
        protected int bestPreviousStars;
        protected int starsObtained;

        public virtual void Initialize()
        {
            ScoreSystem score = ScoreSystem.Instance;
            Level level = LevelScheduler.Instance.CurrentLevel;
            ScoreSystem.LevelResult result = ScoreSystem.HasLevelResult(level) ? ScoreSystem.GetLevelResult(level) : null;
            bestPreviousStars = result?.starsReached ?? 0;
            hadCompletedObjective = result != null && result.objectiveCompleted;
            starsObtained = score.GetStarsReached();
            // A first shift is kept once it reached a star or completed an objective (its reward is paid once).
            if (result == null && starsObtained == 0 && !score.HasCompletedObjective)
            {
                return;
            }
            result = result ?? new ScoreSystem.LevelResult();
            if (!result.finished && starsObtained > 0)
            {
                GameEventSystem.Events.levelCompletedForTheFirstTime.Invoke(level);
            }
            result.bestScore = Mathf.Max(result.bestScore, score.GetScore());
            result.starsReached = Mathf.Max(result.starsReached, starsObtained);
            result.mouseFound |= score.HasFoundMouse;
            result.objectiveCompleted |= score.HasCompletedObjective;
            result.finished |= starsObtained > 0;
            ScoreSystem.SaveLevelResult(level, result);
        }

        public override void OnOpened()
        {
            base.OnOpened();
            StartCoroutine(FillScore());
        }

        protected virtual IEnumerator FillScore()
        {
            if (scoreText)
            {
                scoreText.text = ScoreSystem.ScoreToString(ScoreSystem.Instance.GetScore());
            }
            for (int i = 0; i < stars.Length; ++i)
            {
                stars[i].SetActive(i < starsObtained);
                if (i < starsObtained)
                {
                    yield return new WaitForSeconds(starDelay);
                }
            }
        }

        public void OnContinuePressed()
        {
            GameEventSystem.Events.resultScreenContinuePressed.Invoke();
            Close();
        }

        public void OnRestartPressed()
        {
            Close();
            LevelScheduler.RestartLevel();
        }
    }
}
