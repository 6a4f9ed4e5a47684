/*
 * Animates one choice button in three ways: slide in from an offset while fading in, slide further
 * out while fading out, or grow and fade when selected before running a callback. The first
 * AnimateIn records the button's world position, and every later entry returns to it. Entry is
 * delayed through Invoke. The getOut flag set by AnimateOut makes a pending delayed entry skip
 * itself, so a button that leaves before its turn does not come back.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class InterrogationChoiceButton : MonoBehaviour
{
    [SerializeField] private Button button;
    [SerializeField] private TMPro.TextMeshProUGUI text;
    [SerializeField] private CanvasGroup canvasGroup;

    /// <summary>
    /// Null until the first AnimateIn. Storing it only once keeps later entries from drifting if a
    /// button is animated while displaced.
    /// </summary>
    private Vector3? originalPosition = null;

    public void SetVisible(bool visible)
    {
        button.enabled = visible;
        button.image.enabled = visible;
        // Hiding clears the text; showing keeps whatever text is already there, so SetText has to
        // run after SetVisible(true).
        text.text = visible ? text.text : "";
    }

    public void SetText(string value)
    {
        text.text = value;
    }

    bool getOut = false;
    float tweenDuration;

    public void AnimateIn(float tweenDistance, float tweenButtonDelay, float _tweenDuration)
    {
        tweenDuration = _tweenDuration;
        if (!originalPosition.HasValue)
        {
            originalPosition = transform.position;
        }
        if (originalPosition.HasValue)
        {
            transform.localScale = Vector3.one;
            // Starts tweenDistance units along x from the stored spot, fully transparent; e.g.
            // 2000 units with the manager's default.
            transform.position = originalPosition.Value + new Vector3(tweenDistance, 0, 0);
            canvasGroup.alpha = 0f;
            Invoke("DisplayChoice", tweenButtonDelay);
        }
    }

    private void DisplayChoice()
    {
        // AnimateOut ran before this delayed call fired, so consume the flag and skip the entry.
        if (getOut)
        {
            getOut = false;
            return;
        }

        var seq = DOTween.Sequence();
        seq.Append(transform.DOMove(originalPosition.Value, tweenDuration).SetEase(Ease.OutBack));
        seq.Join(canvasGroup.DOFade(1f, tweenDuration));
        seq.Play();
        seq.OnComplete(() => { getOut = false; });
    }

    public void AnimateOut(float tweenDistance, float tweenButtonDelay, float tweenDuration)
    {
        getOut = true;
        var newPosition = transform.position + new Vector3(tweenDistance, 0, 0);
        var seq = DOTween.Sequence();
        seq.Append(transform.DOMove(newPosition, tweenDuration).SetEase(Ease.InBack));
        seq.Join(canvasGroup.DOFade(0f, tweenDuration));
        seq.Play();
        seq.OnComplete(() => { getOut = false; });
    }

    public void AnimateSelection(Action onFinished)
    {
        var seq = DOTween.Sequence();
        // Scales to 1.2x over 2 s, then fades over 0.3 s, so onFinished runs about 2.3 s after
        // this call.
        seq.Append(transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 2f));
        seq.Append(canvasGroup.DOFade(0f, 0.3f));
        seq.AppendCallback(() =>
        {
            onFinished();
        });
    }

    public void SetButtonActive(bool active)
    {
        button.enabled = active;
    }
}
