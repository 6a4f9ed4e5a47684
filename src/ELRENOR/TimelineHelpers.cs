/*
 * Debug helpers for Timeline. They find a director that is running, and list every director's
 * state through the cheat menu.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.Playables;

namespace ELRENOR
{
    public static class TimelineHelpers
    {
        public static PlayableDirector PlayingDirector
        {
            get
            {
                // Takes the first director that is playing or whose time is above zero, so a
                // paused director partway through its timeline also counts. Returns null when none
                // match.
                return Object.FindObjectsOfType<PlayableDirector>().FirstOrDefault(aDirector => aDirector.state == PlayState.Playing || aDirector.time > 0 );
            }
        }

        [CheatFunction(CheatCategory.InGame, true)]
        public static void ShowPlayingDirectors()
        {
            var directors = Object.FindObjectsOfType<PlayableDirector>();
            foreach(var director in directors)
            {
                // Shows one line per director with its name, state, and current time over
                // duration.
                CheatMessages.Display(string.Format("{0} {1} time {2}/{3}", director.name, director.state.ToString(),director.time,director.duration), 0);
            }
        }
    }
}
