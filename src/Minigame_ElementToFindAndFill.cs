/*
 * Base for hidden elements found by holding a probe over them. While CheckIfContains holds, Update
 * counts down a 0.25 s delay, then tweens the fill image to full and calls Blink, which validates
 * the element and plays its animation. Leaving before the fill stops the countdown, and if filling
 * had started, the fill drains back and the delay is restored. Nothing happens before Init or
 * after validation.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ALSATO.MiniGames;

public abstract class Minigame_ElementToFindAndFill : MonoBehaviour
{
	protected RectTransform containingRect;
	protected RectTransform rect;
	[SerializeField]
	private Image fillImage;

	protected Animator animator;
	protected readonly int anim_Blink = Animator.StringToHash("Blink");
	protected readonly int anim_BlinkDisappear = Animator.StringToHash("BlinkDisappear");
	protected readonly int anim_WrongBlinkDisappear = Animator.StringToHash("WrongBlinkDisappear");

    private bool hasInit;

	private float timeBeforeFillMax = 0.25f;
	protected float fillTime;

	[SerializeField]
	protected bool staysAfterCompletion;

	private float timeBeforeFill;
	private bool isSpotted;
	protected bool validated;
	private bool chronoHasBegun;

	public abstract bool CheckIfContains();

	public virtual void Init(MiniGameWindow game){
		rect = GetComponent<RectTransform>();
		animator = GetComponent<Animator>();
		timeBeforeFill = timeBeforeFillMax;
        hasInit = true;
    }

    protected void Update()
    {
        if (!hasInit || validated)
            return;

        if (CheckIfContains()) {
            // Once filling has started it isn't restarted each frame; the running tween carries it
            // on to Blink.
            if (isSpotted) return;

            if (timeBeforeFill >= 0) {
                ChronoBeforeFill();
            }
            else {
                Fill();
            }
        }
        else {
            if (chronoHasBegun) StopChrono();
            if (isSpotted) ResetImage();
        }
    }

	protected virtual void ChronoBeforeFill() {
		if (!chronoHasBegun) {
			chronoHasBegun = true;
		}
		timeBeforeFill -= Time.deltaTime;
	}

	protected virtual void StopChrono() {
		chronoHasBegun = false;
	}

	protected virtual void Fill() {
        if (validated) return;

        isSpotted = true;

        fillImage.DOKill();
		// Duration scales with what is left: with fillTime 1 and the fill at 0.4, the tween takes
		// 0.6 s.
		fillImage.DOFillAmount(1, fillTime * (1 - fillImage.fillAmount)).SetEase(Ease.Linear).OnComplete(() =>
		{
			Blink();
		});
	}

    public virtual void Blink()
	{
        validated = true;
        animator.SetTrigger(
            staysAfterCompletion ? anim_Blink : anim_BlinkDisappear
        );
    }

    public virtual void OnAnimationFinished()
	{
        if (!staysAfterCompletion)
		{
			Destroy(gameObject);
		}
    }

    private void OnDisable() {
        if (!hasInit) return;
        ResetImage();
    }

	protected virtual void ResetImage()
	{
		if (!hasInit || validated) return;
		isSpotted = false;

		fillImage.DOKill();
		// Coming back during the drain resumes filling at once, because the delay is still used up
		// and Fill kills this tween before its callback runs.
		fillImage.DOFillAmount(0, fillTime * fillImage.fillAmount).SetEase(Ease.Linear).OnComplete(() =>
		{
			timeBeforeFill = timeBeforeFillMax;
		});
    }

   
}
