/*
 * The score bar of a level's popup on the world map: the stars and the best score of the saved
 * result, or none when the level has no result yet.
 */
using ELRENOR;
using TMPro;
using UnityEngine;

namespace ALSATO
{
    public class ScoreBar_WorldMap : ELRENORMono
    {
        [SerializeField] GameObject[] stars = new GameObject[0];
        [SerializeField] TextMeshProUGUI bestScoreText;

        public void InitWithLevel(Level level)
        {
            SetForResult(null);
        }

        public void SetForResult(ScoreSystem.LevelResult result)
        {
            int reached = result != null ? result.starsReached : 0;
            for (int i = 0; i < stars.Length; i++)
            {
                stars[i].SetActive(i < reached);
            }
            if (bestScoreText)
            {
                bestScoreText.text = result != null ? result.bestScore.ToString() : "";
            }
        }
    }
}
