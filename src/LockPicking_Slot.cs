/*
 * A lock slot counts as found when the ghost pick points along the slot's up axis; while the base
 * timer waits and fills, the slot is selected and stretched. When the fill completes, the correct
 * slot marks the pick as succeeded and completes the game, and any other slot reports a wrong
 * attempt. The correct slot finishes the game after its animation.
 */
using UnityEngine;
using DG.Tweening;

public class LockPicking_Slot : Minigame_ElementToFindAndFill
{
    [SerializeField]
    private LockPicking_Pick pick;
    [SerializeField]
    private ALSATO.MiniGames.LockPicking.LockPickingMinigameWindow context;
    [SerializeField]
    private bool goodOne;
    [SerializeField]
    private Transform scaleTransform;

    private bool isFilling;


    private void OnEnable() {
        // Runs base Init with no window, then sets a one-second fill time.
        Init(null);
        fillTime = 1;
		}
	
    public override bool CheckIfContains(){
    
        // Both axes are unit vectors, so a distance under 0.1 means their directions differ by
        // less than about 6 degrees.
        return (Vector3.Distance(transform.up, pick.ghostPick.transform.right) < 0.1f);
    }

    public override void Blink(){
        validated = true;

        if (goodOne) {
            pick.success = true;
            context.OnGameCorrect(transform, "minigameClickParticlesPool", true);
            context.OnGameCompleted();
        }
        else {
            context.OnGameIncorrect();
        }

        // Plays the staying blink if configured; otherwise it plays a disappearing blink, which
        // differs between the correct slot and a wrong one.
        animator.SetTrigger(staysAfterCompletion ? anim_Blink : goodOne ? anim_BlinkDisappear : anim_WrongBlinkDisappear);
    }

    public override void OnAnimationFinished() {
        if (goodOne) context.OnGameFinished();
        base.OnAnimationFinished();
    }

    protected override void ChronoBeforeFill() {
        if (!isFilling) {
            animator.SetBool("Select", true);
            isFilling = true;
            scaleTransform.DOScale(new Vector2(1.2f, 1.05f), 0.1f);
        }

        base.ChronoBeforeFill();
    }
    protected override void Fill() {
        if (!isFilling) {
            animator.SetBool("Select", true);
            isFilling = true;
            scaleTransform.DOScale(new Vector2(1.2f, 1.05f), 0.1f);
        }

        base.Fill();
    }

    protected override void StopChrono() {
        animator.SetBool("Select", false);
        isFilling = false;
        scaleTransform.DOKill();
        scaleTransform.DOScale(1f, 0.1f);
        base.StopChrono();
    }

    protected override void ResetImage() {
        animator.SetBool("Select", false);
        isFilling = false;
        scaleTransform.DOKill();
        scaleTransform.DOScale(1f, 0.1f);
        base.ResetImage();
    }
}
