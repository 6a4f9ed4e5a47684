/*
 * A customer's mood: hearts, of which the last one empties while the customer waits. A wait starts with a delay
 * before the mood drops, then the heart empties over the dropping duration (ms of level time); an empty heart is
 * lost and the next one starts emptying, and with no heart left the mood is dead. Serving the customer gives hearts
 * back; all hearts is golden. Frozen, the mood does not move.
 */
using System;
using ELRENOR;
using UnityEngine;

namespace ALSATO
{
    [Serializable]
    public class CustomerMood
    {
        public enum MoodSource
        {
            Hero,
            Station,
            MiniGame
        }

        public int maxMood = 5;
        public int initialMood = 3;

        [NonSerialized] Customer customer;
        int mood;
        float heart, waited;
        int beforeDropping, dropping;
        bool frozen = true;

        public void Init(Customer owner)
        {
            customer = owner;
            mood = Mathf.Clamp(initialMood, 1, maxMood);
            heart = 1f;
            frozen = true;
        }

        public int GetCurrentMood() => mood;

        public bool IsDead() => mood <= 0;

        public bool IsGolden() => mood >= maxMood;

        public void FreezeMood() => frozen = true;

        public void RefillCurrentHeart() => heart = 1f;

        public void SetStateToBeforeMoodDropping(int beforeMoodDroppingDuration, int moodDroppingDuration)
        {
            beforeDropping = beforeMoodDroppingDuration;
            dropping = moodDroppingDuration;
            waited = 0f;
            frozen = false;
        }

        public void IncreaseMood(MoodSource source, int amount)
        {
            if (amount <= 0 || IsDead())
            {
                return;
            }
            bool wasGolden = IsGolden();
            mood = Mathf.Min(maxMood, mood + amount);
            heart = 1f;
            GameEventSystem.Events.moodIncreased.Invoke(customer);
            if (!wasGolden && IsGolden())
            {
                GameEventSystem.Events.customerBecomesGolden.Invoke(customer);
            }
        }

        // Lets deltaTime ms of waiting pass.
        public void Tick(float deltaTime)
        {
            if (frozen || IsDead())
            {
                return;
            }
            waited += deltaTime;
            if (waited <= beforeDropping)
            {
                return;
            }
            heart -= Mathf.Min(deltaTime, waited - beforeDropping) / Mathf.Max(1, dropping);
            while (heart <= 0f && mood > 0)
            {
                mood--;
                heart += 1f;
                GameEventSystem.Events.moodDecreased.Invoke(customer);
            }
        }
    }
}
