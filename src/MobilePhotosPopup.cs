/*
 * Steps through a photo sequence. Each of the first two dialog-shown events lets one mouse press
 * fire the next photo trigger, and the third event lets presses close the popup. After the first
 * event progress is 1, so a press fires Photo01.
 */
using DG.Tweening;
using ELRENOR;
using UnityEngine;
using UnityEngine.Playables;

public class MobilePhotosPopup : CinePopupWindow
{
    bool canQuit;
    bool canPass;

    int progress;

    Animator anim;

    void Start()
    {
        anim = GetComponent<Animator>();

        transform.SetAsFirstSibling();

        GameEventSystem.Events.dialogShown.AddListener(NextStep, this);
    }

    void NextStep() {

        if (progress == 2)
            canQuit = true;
        else
            canPass = true;

        progress++;
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if (canQuit)
                anim.SetTrigger("Close");

            if (canPass)
            {
                anim.SetTrigger("Photo0" + progress);
                // Clearing the flag limits each dialog-shown event to one photo step.
                canPass = false;
            }
        }
    }
}
