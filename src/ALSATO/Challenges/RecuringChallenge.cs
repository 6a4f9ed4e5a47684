/*
 * Follows a MultipleAppearanceParameters sequence and reports progress each time it shows. Play
 * subscribes Occur to appearances.show, runs Tick to its end and then sends the finished event.
 * Progress is count over appearances.Count, so the third of four appearances gives 0.75.
 * debugState shows the phase, and its context menu calls Debug.DebugBreak.
 */
using System.Collections;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;

namespace ALSATO.Challenges
{
    public class RecuringChallenge : ChallengeBase
    {
        [SerializeField]
        public MultipleAppearanceParameters appearances;

        protected override IEnumerator Play(Level level)
        {
            // The count is reset here, so a replay starts from zero progress.
            count = 0;
            appearances.show += Occur;
            debugState = "Ticking";
            yield return appearances.Tick();
            debugState = "Finished";
            SendFinishedEvent();
        }

        protected virtual void Occur()
        {
            count++;
            SetProgress(count / (float) appearances.Count);
        }

        [ContextMenuItem(nameof(Break), nameof(Break))]
        public string debugState;

        private int count;

        void Break()
        {
            Debug.DebugBreak();
        }
    }
}
