/*
 * Keeps simultaneousMoles of its child Moles visible at a time until the challenge stops. On every
 * frame Play rebuilds the list of hidden moles and shows one random hidden mole if too few are up.
 * A Mole calls OnMoleStartsHiding when it is clicked or times out, which refills at once. The
 * active flag gates those callbacks during setup and after play. Each moleFound event scores
 * progress, and at the end all moles are fast-hidden before the finished event.
 */
using System.Collections;
using System.Collections.Generic;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;

namespace ALSATO.Challenges
{
    public class ChallengeWhackAMole : ChallengeBase
    {
        [SerializeField] protected int simultaneousMoles = 2;
        public int delayBeforeMoleHide = 3000;

        private List<Mole> hiddenMoles = new List<Mole>();

        protected bool active;

        protected Mole[] moles;
        protected int nbMoles;

        protected override void OnEnable()
        {
            base.OnEnable();

            // The moles are collected again on each enable, and each one gets this challenge as
            // its parent before any of them can be shown.
            moles = GetComponentsInChildren<Mole>();
            active = false;

            nbMoles = moles.Length;
            foreach (var mole in moles)
            {
                mole.SetParentChallenge(this);
                mole.FastHide();
            }

            active = true;
        }

        protected override void Initialize()
        {
            base.Initialize();
            PointerManager.ClearPointableList();
            // Only the moles stay clickable.
            foreach (var pointable in GetComponentsInChildren<Pointable>())
                PointerManager.AddPointableObject(pointable);
            // Each mole found is a progress of the challenge: it scores the challenge's scoreForProgress.
            GameEventSystem.Events.moleFound.AddListener(mole => SetProgress(1f), this);
        }

        protected override IEnumerator Play(Level level)
        {
            var waitForEndOfFrame = new WaitForEndOfFrame();
            
            while (isRunning)
            {
                // Refresh hidden moles
                RefreshHiddenMoles();

                // The visible count is nbMoles minus the hidden count. With 5 moles and 4 hidden,
                // 1 is up, which is below 2, so one more is shown. At most one mole is shown per
                // frame here.
                if (nbMoles - hiddenMoles.Count < simultaneousMoles)
                {
                    ShowAMole();
                }

                yield return waitForEndOfFrame;
            }
            

            // This is cleared before the moles are hidden, so any late callbacks from moles cannot
            // show new ones.
            active = false;

            // Hide all
            foreach (var mole in moles)
            {
                mole.FastHide();
            }
            SendFinishedEvent();
        }

        protected void RefreshHiddenMoles()
        {
            hiddenMoles.Clear();

            for (int i = nbMoles - 1; i >= 0; i--)
            {
                if (moles[i].IsHidden())
                {
                    hiddenMoles.Add(moles[i]);
                }
            }
        }

        protected void ShowAMole()
        {
            if (hiddenMoles.Count == 0)
                return;

            var mole = hiddenMoles[Random.Range(0, hiddenMoles.Count)];
            mole.Show();
            // The mole is taken off the list so that a second ShowAMole before the next refresh
            // cannot pick it again.
            hiddenMoles.Remove(mole);
        }

        /// <summary>
        /// The calling mole is not in hiddenMoles yet, because its hidden flag turns on only after
        /// its animation ends. The replacement is therefore always a different mole.
        /// </summary>
        public void OnMoleStartsHiding(Mole mole)
        {
            if (!active)
                return;
            
            RefreshHiddenMoles();
            ShowAMole();
        }
    }
}
