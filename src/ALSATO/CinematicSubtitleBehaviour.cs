/*
 * The timeline behaviour of a subtitle line: the subtitles show the line, without waiting for a tap, from the start
 * of its clip to its end.
 */
using System;
using ELRENOR;
using UnityEngine.Playables;

namespace ALSATO
{
    [Serializable]
    public class CinematicSubtitleBehaviour : PlayableBehaviour
    {
        [LocalizedText] public string text;

        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            Singleton<SubtitleManager>.Instance.OpenWithText(Localization.Localize(text), false);
        }

        public override void OnBehaviourPause(Playable playable, FrameData info)
        {
            Singleton<SubtitleManager>.Instance.CloseSubtitle();
        }
    }
}
