/*
 * Short messages that cheats report to the developer: each is logged and kept on display for its duration (a
 * default span when none is given), in real time.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ELRENOR
{
    public static class CheatMessages
    {
        public const float DefaultDuration = 3f;

        static readonly List<KeyValuePair<string, float>> messages = new List<KeyValuePair<string, float>>();

        public static void Display(string message, float duration = DefaultDuration)
        {
            Debug.Log("[Cheat] " + message);
            messages.Add(new KeyValuePair<string, float>(message, Time.realtimeSinceStartup + (duration > 0f ? duration : DefaultDuration)));
        }

        /// <summary>
        /// The messages still on display, oldest first.
        /// </summary>
        public static List<string> Current
        {
            get
            {
                messages.RemoveAll(m => m.Value <= Time.realtimeSinceStartup);
                return messages.ConvertAll(m => m.Key);
            }
        }
    }
}
