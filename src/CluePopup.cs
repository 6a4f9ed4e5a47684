/*
 * Cinematic popup that shows a clue's localized name and sprite, taken from CluePopupParameters.
 * It raises the clue-opened and dialog-shown events as it opens and the clue-closed event when
 * destroyed, and it destroys itself if the cinematic is skipped. A mouse press raises
 * dialog-skipped and closes it.
 */
using DG.Tweening;
using ELRENOR;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

public class CluePopup : CinePopupWindow
{
    #pragma warning disable 0649
    [SerializeField] TextMeshProUGUI clueName;
    [SerializeField] Image clueImage;

    #pragma warning restore 0649

	CluePopupParameters clueData;

    public override void OnOpening()
    {             
        base.OnOpening();
        GameEventSystem.Events.cluePopupOpened.Invoke();
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        GameEventSystem.Events.cinematicSkipped.AddListener(() => { Destroy(gameObject); }, this);
    }

    public override void OnOpened()
    {
        GameEventSystem.Events.dialogShown.Invoke();
        base.OnOpened();
    }

    protected override void OnDestroy()
    {
        GameEventSystem.Events.cluePopupClosed.Invoke();
        base.OnDestroy();
    }

    public override void InitWithParameters(CinePopupParameters parameters, double clipLength = -1)
    {
        // The parameters are expected to be CluePopupParameters carrying the clue to show;
        // clipLength is not read.
        clueData = parameters as CluePopupParameters;
        clueName.text = Localization.Localize(clueData.clueToUnlock.clueName);
        clueImage.sprite = clueData.clueToUnlock.clueSprite;
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            GameEventSystem.Events.dialogSkipped.Invoke();
            Close();
        }
    }
}
