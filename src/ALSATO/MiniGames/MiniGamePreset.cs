/*
 * The settings of one round of a mini-game: its duration, the heart thresholds and whether it is the tutorial
 * round. Each mini-game derives its own preset with the data of its round.
 */
using UnityEngine;

namespace ALSATO.MiniGames
{
    public abstract class MiniGamePreset : ScriptableObject
    {
        public enum eMiniGameDifficulty
        {
            Easy,
            Medium,
            Hard
        }

        public eMiniGameDifficulty difficulty;
        public bool isTutorial;

        [SerializeField, Tooltip("Duration of the round, in milliseconds.")]
        int gameDuration = 30000;

        [Tooltip("A heart is kept while more than this time (milliseconds) is left.")]
        public int[] heartsTimes = new int[0];

        public int GetGameDuration()
        {
            return gameDuration;
        }
    }
}
