/*
 * Starts the game's prologue: the intro level of the scene's GameStart is played, and the profile
 * remembers that the intro was seen.
 */
using ELRENOR;
using UnityEngine;

namespace ALSATO
{
    public class GameStart : Singleton<GameStart>
    {
        public const string PLAYED_INTRO_KEY = "PLAYED_INTRO";

        [SerializeField] Level introLevel;

        public void PlayGameIntro(string from)
        {
            Debug.Log("Game intro played from " + from);
            PlayerData.SaveInt(PLAYED_INTRO_KEY, 1);
            LevelsManifest.StartLevel(introLevel);
        }
    }
}
