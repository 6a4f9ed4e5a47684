/*
 * Interrogation effect that, when started, pops a CluePopup through the popup manager and fills it
 * with its serialized clue parameters; stopping it does nothing.
 */
using DG.Tweening;
using ELRENOR;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

public class InterrogationClue : InterrogationVFX
{
    [SerializeField] CluePopupParameters parameters;
    CluePopup cluePopup;

    public override void StartVFX() 
    {
        cluePopup = PopupManager.PopWindow<CluePopup>(PopupManager.popupList.cluePopup, false, null, null);
        cluePopup.InitWithParameters(parameters);
    }

    public override void StopVFX() {

    }
}
