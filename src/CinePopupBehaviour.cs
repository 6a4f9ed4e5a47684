/*
 * The timeline behaviour of a CinePopupClip: the first time its clip plays, it pops the clip's card and gives it its
 * parameters and the clip's length.
 */
using ELRENOR;
using UnityEngine.Playables;

public class CinePopupBehaviour : PlayableBehaviour
{
    public CinePopupClip clip;
    bool opened;

    public override void OnBehaviourPlay(Playable playable, FrameData info)
    {
        if (opened || !clip || !clip.popup)
        {
            return;
        }
        opened = true;
        CinePopupWindow window = PopupManager.PopWindow(clip.popup);
        window.InitWithParameters(clip.parameters, playable.GetDuration());
    }
}
