/*
 * A shift: the customers' schedule, the shift's duration (ms of level time, scaled by the difficulty), the scores of
 * the stars, the objectives, and the options of the shift (calling customers, the tray).
 */
using System.Collections.Generic;
using UnityEngine;

namespace ALSATO
{
    public class CustomerLevel : Level
    {
        [SerializeField] List<CustomerParameters> customerOrderList = new List<CustomerParameters>();
        [SerializeField] int duration = 180000;
        [SerializeField] int[] starsScores = { 100, 200, 300 };
        [SerializeField] bool isChallenge;

        public bool CanCallNextCustomer;
        public int cantCallIfCustomerCountIsGreater = 3;
        public int numberOfObjectives;
        public bool starsBlockedByObjectives;
        public bool hideTray;
        public int traySize = 3;

        public List<CustomerParameters> CustomerOrderList => customerOrderList;

        public override bool IsChallenge => isChallenge;

        public override int GetDuration()
        {
            GameDifficulty difficulty = GameDifficulty.Current;
            return (int)(duration * (difficulty ? difficulty.levelsDurationMultiplier : 1f));
        }

        public int GetStarsCount() => starsScores.Length;

        public int GetStarsScore(int star) => starsScores[star];
    }
}
