/*
 * A difficulty the player can choose. Current is the one chosen (saved in the profile), else the first of
 * GameParameters.difficultyLevels; setting it saves it and raises onDifficultySet.
 */
using ELRENOR;
using UnityEngine;

namespace ALSATO
{
    public class GameDifficulty : ScriptableObject
    {
        // Localization key of the difficulty's name.
        public string displayName;
        // Scales the durations of the level's events.
        public float levelsDurationMultiplier = 1f;

        static readonly PlayerData.ProfileString saved = new PlayerData.ProfileString("GameDifficulty");
        static GameDifficulty current;

        public static GameDifficulty Current
        {
            get
            {
                if (!current)
                {
                    var parameters = ScriptableObjectSingleton<GameParameters>.Instance;
                    if (parameters && parameters.difficultyLevels != null)
                    {
                        foreach (GameDifficulty difficulty in parameters.difficultyLevels)
                        {
                            if (!current || difficulty.name == saved.Value)
                            {
                                current = difficulty;
                            }
                        }
                    }
                    if (!current)
                    {
                        current = CreateInstance<GameDifficulty>();
                    }
                }
                return current;
            }
            set
            {
                current = value;
                saved.Value = value.name;
                GameEventSystem.Events.onDifficultySet.Invoke(value);
            }
        }
    }
}
