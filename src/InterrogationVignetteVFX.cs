/*
 * On enable, stretches its RectTransform over its parent. StartVFX fades each child Image from
 * clear to opaque over one second, and StopVFX fades them out over fadeTime, then destroys the
 * object. StartVFX must run first because it fills the images array.
 */
using DG.Tweening;
using UnityEngine;

public class InterrogationVignetteVFX : InterrogationVFX
{
    [SerializeField] private float fadeTime = 2f;

    private UnityEngine.UI.Image[] images;

    private void OnEnable()
    {
        var rectTransform = this.GetComponent<RectTransform>();
        rectTransform.anchorMax = Vector2.one;

        // Anchors from 0 to 1 with zero offsets make the rect exactly match its parent.
        rectTransform.anchorMin = rectTransform.offsetMin = rectTransform.offsetMax = Vector2.zero;
        rectTransform.sizeDelta = Vector2.zero;
    }

    public override void StartVFX()
    {
        images = GetComponentsInChildren<UnityEngine.UI.Image>();

        foreach (var image in images)
        {
            image.color = Color.clear;
            image.DOFade(1f, 1f);
        }
    }

    public override void StopVFX()
    {
        foreach (var image in images)
        {
            image.DOFade(0f, fadeTime).onComplete += OnFadeOutComplete;
        }
    }

    void OnFadeOutComplete() => Destroy(gameObject);

    public override string ToString() => "Dark vignette";
}
