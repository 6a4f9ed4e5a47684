/*
 * A timeline clip of a cinematic dialog line: its behaviour (see CinematicDialogBehaviour) shows the line while the
 * clip plays.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace ALSATO
{
    public class CinematicDialogClip : PlayableAsset
    {
        public CinematicDialogBehaviour template = new CinematicDialogBehaviour();

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner) =>
            ScriptPlayable<CinematicDialogBehaviour>.Create(graph, template);
    }
}
