/*
 * Overrides the swipe sound so it plays SoundParameters' swipeChapterSFX with its worldMapAMG.
 */
using ELRENOR;
using UnityEngine.UI.Extensions;

public class ScrollSnap_DJ : ScrollSnap
{
    protected override void PlayWoosh() => SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<ALSATO.SoundParameters>.Instance.swipeChapterSFX, ScriptableObjectSingleton<ALSATO.SoundParameters>.Instance.worldMapAMG);
}
