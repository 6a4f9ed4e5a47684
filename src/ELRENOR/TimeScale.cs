/*
 * The game's time scale. Pause stops game time and Play gives back the scale in force before it; Force sets a scale
 * at once (it is also the one Play gives back).
 */
using UnityEngine;

namespace ELRENOR
{
    public static class TimeScale
    {
        static float playScale = 1f;

        public static void Pause()
        {
            if (Time.timeScale > 0f)
            {
                playScale = Time.timeScale;
            }
            Time.timeScale = 0f;
        }

        public static void Play()
        {
            Time.timeScale = playScale;
        }

        public static void Force(float scale)
        {
            playScale = scale;
            Time.timeScale = scale;
        }
    }
}
