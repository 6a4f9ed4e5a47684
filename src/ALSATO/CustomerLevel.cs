/*
 * A shift: the customers' schedule, the shift's duration (ms of level time, scaled by the difficulty), the scores of
 * the stars, the objectives, the options of the shift (calling customers, the tray), and the cinematics the scene's
 * director plays before the shift and after it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;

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
        public PlayableAsset intro;
        public PlayableAsset outro;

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
