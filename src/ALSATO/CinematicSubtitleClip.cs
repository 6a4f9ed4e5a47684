/*
 * A timeline clip of a subtitle line: its behaviour (see CinematicSubtitleBehaviour) shows the line in the subtitles
 * while the clip plays.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace ALSATO
{
    public class CinematicSubtitleClip : PlayableAsset
    {
        public CinematicSubtitleBehaviour template = new CinematicSubtitleBehaviour();

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner) =>
            ScriptPlayable<CinematicSubtitleBehaviour>.Create(graph, template);
    }
}
