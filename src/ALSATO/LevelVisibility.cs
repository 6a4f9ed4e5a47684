/*
 * Keeps its object only in the levels of a range of level numbers: the object is hidden when another level is
 * loaded. toLevel 0 sets no upper limit. Challenge levels are numbered apart: an object of the challenges (challenge
 * set) is kept only in challenge levels, any other only in the other levels.
 */
using ELRENOR;
using UnityEngine;

namespace ALSATO
{
    public class LevelVisibility : MonoBehaviour
    {
        [SerializeField] int fromLevel = 1;
        [SerializeField] int toLevel;
        [SerializeField] bool challenge;

        public bool ShouldHide(Level level) => level && (level.IsChallenge != challenge || level.levelNumber < fromLevel || (toLevel > 0 && level.levelNumber > toLevel));

        void Awake()
        {
            GameEventSystem.Events.levelLoaded.AddListener(OnLevelLoaded, this);
        }

        void OnDestroy()
        {
            GameEventSystem.UnregisterFromAllEvents(this);
        }

        void OnLevelLoaded(Level level)
        {
            if (ShouldHide(level))
            {
                gameObject.SetActive(false);
            }
        }
    }
}
