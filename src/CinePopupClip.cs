/*
 * A timeline clip that opens a cinematic card (CinePopupWindow) when the director reaches it, with the clip's
 * parameters and length (see CinePopupBehaviour).
 */
using UnityEngine;
using UnityEngine.Playables;

public class CinePopupClip : PlayableAsset
{
    public CinePopupWindow popup;
    public CinePopupParameters parameters;

    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
    {
        var playable = ScriptPlayable<CinePopupBehaviour>.Create(graph);
        playable.GetBehaviour().clip = this;
        return playable;
    }
}
