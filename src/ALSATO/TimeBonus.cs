/*
 * The bonus for serving every customer before the shift's end: one message for each started MessageTime of level
 * time left, each raising giveTimeBonus (worth pointsPerMessage) and shown for displayDuration seconds.
 */
using System.Collections;
using ALSATO.LevelScheduling;
using ELRENOR;
using UnityEngine;

namespace ALSATO
{
    public class TimeBonus
    {
        const int MessageTime = 5000;
        const int PointsPerMessage = 10;

        public int pointsPerMessage = PointsPerMessage;
        public int messageIndex;
        public int messageCount;
        public int levelTime;
        public int levelDuration;
        public float displayDuration = 0.5f;

        public static IEnumerator GiveBonus()
        {
            LevelScheduler scheduler = LevelScheduler.Instance;
            int duration = scheduler && scheduler.CurrentLevel ? scheduler.CurrentLevel.GetDuration() : 0;
            int timeLeft = duration - LevelScheduler.LevelTime;
            if (timeLeft <= 0)
            {
                yield break;
            }
            var bonus = new TimeBonus
            {
                levelTime = LevelScheduler.LevelTime,
                levelDuration = duration,
                messageCount = (timeLeft + MessageTime - 1) / MessageTime
            };
            for (int i = 0; i < bonus.messageCount; ++i)
            {
                bonus.messageIndex = i;
                GameEventSystem.Events.giveTimeBonus.Invoke(bonus);
                yield return new WaitForSeconds(bonus.displayDuration);
            }
        }
    }
}
