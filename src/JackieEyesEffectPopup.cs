/*
 * Cinematic popup that moves itself to the first sibling, so it draws behind its siblings. It
 * becomes closable only after a dialog-shown event; a mouse press then fires the animator's Close
 * trigger.
 */
using DG.Tweening;
using ELRENOR;
using UnityEngine;
using UnityEngine.Playables;

public class JackieEyesEffectPopup : CinePopupWindow
{
    bool canQuit;

    Animator anim;

    void Start()
    {
        anim = GetComponent<Animator>();

        transform.SetAsFirstSibling();

        GameEventSystem.Events.dialogShown.AddListener(() => { canQuit = true; }, this);
    }

    void Update()
    {        
        if (canQuit && Input.GetMouseButtonDown(0))
        {
            anim.SetTrigger("Close");
        }
    }
}
