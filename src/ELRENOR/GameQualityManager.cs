/*
 * The game's quality levels, from the lowest to the highest; SetQuality applies one of them.
 */
using UnityEngine;

namespace ELRENOR
{
    public class GameQualityManager : ScriptableObjectSingleton<GameQualityManager>
    {
        public GameQuality[] gameQualities;

        public int CurrentQuality { get; private set; } = -1;

        public void SetQuality(int quality)
        {
            CurrentQuality = Mathf.Clamp(quality, 0, gameQualities.Length - 1);
            GameQuality q = gameQualities[CurrentQuality];
            QualitySettings.antiAliasing = q.antiAliasing;
            QualitySettings.vSyncCount = q.vSyncCount;
        }
    }
}
