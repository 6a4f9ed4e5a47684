/*
 * Drives per-object highlight effects: emission goes through a MaterialPropertyBlock pushed to the
 * renderer, and tint goes to the SpriteRenderer color. Fades and blinks are coroutines that call
 * SetEmission or SetTint every frame. One fade and one emission blink are tracked, so a new one
 * replaces the old, while tint blinks are not tracked. overrideBlinking ties them together: a
 * fade-in sets it, so a running emission blink stops writing and StopHighlightBlink keeps the
 * faded value, and a fade-out or StopHighlight clears it. Durations arrive in milliseconds and are
 * turned into seconds for the coroutines.
 */
using System.Collections;
using ALSATO;
using ELRENOR;
using UnityEngine;
using UnityEngine.Rendering;

public class SimpleInstancedMaterialControl : ELRENORMono
{
    /// <summary>
    /// Property IDs are computed once for the type, so the per-frame setters avoid string lookups.
    /// </summary>
    static int _tintPropertyID = Shader.PropertyToID("_Color");
    static int _emissionPropertyID = Shader.PropertyToID("_Emission");

    public Renderer rend;
    SpriteRenderer spriteRenderer;
    [Space(6f)]
    Color tint = Color.white;
    Color defaultTint = Color.white;
    float defaultEmission = 0;
    /// <summary>
    /// Holds the emission and, for sprites, _MainTex. SendMaterialProperties sends it whole, so
    /// every value in it is applied again each time.
    /// </summary>
    protected MaterialPropertyBlock props;
    Coroutine co_fadeEmission;
    Coroutine co_blinkEmission;
    /// <summary>
    /// True from FadeInEmission until FadeOutEmission or StopHighlight; while it is set, the emission
    /// blink keeps running but skips its writes.
    /// </summary>
    bool overrideBlinking = false;

    protected void Awake()
    {
        // rend may be assigned in the inspector; it is looked up only when empty.
        if (!rend)
        {
            GetRenderer();
        }
        InitPropertyBlock();
    }

    public void InitPropertyBlock()
    {
        props = new MaterialPropertyBlock();
        GetSpriteRenderer();
        if (!spriteRenderer) return;
        if (!spriteRenderer.sprite) return;
       
        // The sprite's texture is stored as _MainTex in the block, so pushing the block also sets
        // that texture.
        var texture = spriteRenderer.sprite.texture;
        props.SetTexture("_MainTex", texture);

    }

    public Renderer GetRenderer()
    {
        // Caches the lookup; if no Renderer is found, rend stays null and GetComponent runs again
        // on the next call.
        return rend ? rend : (rend = GetComponent<Renderer>());
    }

    public SpriteRenderer GetSpriteRenderer()
    {
        // Null when the renderer is not a SpriteRenderer, and then tint changes only update the
        // stored tint.
        return spriteRenderer ? spriteRenderer : (spriteRenderer = GetRenderer() as SpriteRenderer);
    }

    public Sprite GetSprite()
    {
        return GetSpriteRenderer().sprite;
    }

    public void StopHighlight()
    {
        // Stops every coroutine on this component, fades and blinks alike, before the defaults are
        // restored.
        StopAllCoroutines();
        overrideBlinking = false;
        ResetValues();
    }

    public virtual void SetObjectVisibility(bool visible)
    {
        if (visible)
        {
            ShowObject();
        }
        else
        {
            HideObject();
        }
    }

    public virtual void ShowObject()
    {
        // Keeps the current RGB and changes only the alpha.
        SetTint(new Color(tint.r, tint.g, tint.b, 1));
    }

    public void HideObject()
    {
        SetTint(new Color(tint.r, tint.g, tint.b, 0));
    }


    public void SendMaterialProperties()
    {
        if (!rend) return;
        rend.SetPropertyBlock(props);
    }

    public void SetEmission(float emission)
    {
        // Creates the block when it does not yet exist, for a call made before Awake.
        props = props != null ? props : new MaterialPropertyBlock();
        props.SetFloat(_emissionPropertyID, emission);
        SendMaterialProperties();
    }

    public void SetTint(Color tint)
    {
        this.tint = tint;
        // Tint is not part of the property block, so it reaches only objects with a
        // SpriteRenderer.
        if (spriteRenderer)
        {
            spriteRenderer.color = tint;
        }
    }

    public void SetEmissionAndTint(float emission, Color tint)
    {
        this.tint = tint;

        props.SetFloat(_emissionPropertyID, emission);
        if (spriteRenderer)
        {
            spriteRenderer.color = tint;
        }

        SendMaterialProperties();
    }

    public virtual void ResetValues()
    {
        // Defaults are white and zero emission until changed through the SetDefault methods.
        SetEmissionAndTint(defaultEmission, defaultTint);

    }

    public virtual void SetDefaultTintAndApply(Color tint)
    {
        defaultTint = tint;
        SetTint(tint);
    }

    public void SetDefaultemissionAndApply(float emission)
    {
        defaultEmission = emission;
        SetEmission(emission);
    }

    public void FadeInEmission()
    {
        FadeInEmission(
            GameParameters.Instance.materialHighlightEmission,
            GameParameters.Instance.materialHighlightFadeSpeed);
    }

    public virtual void FadeInEmission(float emissionValue, int fadeDuration)
    {
        overrideBlinking = true;
        // Always starts from 0 rather than from the current emission.
        FadeEmission(0, emissionValue, fadeDuration);
    }

    public void FadeOutEmission()
    {
        FadeOutEmission(
            GameParameters.Instance.materialHighlightEmission,
            GameParameters.Instance.materialHighlightFadeSpeed);
    }

    public virtual void FadeOutEmission(float emissionValue, int fadeDuration)
    {
        overrideBlinking = false;
        FadeEmission(emissionValue, 0, fadeDuration);
    }

    public void FadeEmission(float from, float to, int fadeDuration)
    {
        // Inactive objects can't run coroutines, so they jump straight to the target value.
        // Otherwise a fadeDuration of 500 becomes a 0.5 s fade.
        if (gameObject.activeSelf)
        {
            if (co_fadeEmission != null)
            {
                StopCoroutine(co_fadeEmission);
            }
            co_fadeEmission = StartCoroutine(FadeCoroutine(
                from, to, fadeDuration / 1000f, SetEmission));
        }
        else
        {
            SetEmission(to);
        }
    }

    protected IEnumerator FadeCoroutine(float from, float to, float duration, System.Action<float> FadeFunction)
    {
        // Timing uses elapsed time, so frame rate changes only the number of steps. The final call
        // sets the exact target even if the last frame overshot, and a duration of 0 skips the
        // loop and applies to at once.
        float startTime = Time.time;
        float timer = 0;
        while (timer < duration)
        {
            FadeFunction(Mathf.Lerp(from, to, timer / duration));
            yield return null;
            timer = Time.time - startTime;
        }
        FadeFunction(to);
    }

    public virtual void ErrorBlink()
    {
        BlinkTint(
            GameParameters.Instance.materialErrorBlinkColor,
            GameParameters.Instance.materialErrorNumberOfBlinks,
            GameParameters.Instance.materialErrorOneBlinkDuration);
    }

    public virtual void HighlightBlink()
    {
        BlinkEmission(
                GameParameters.Instance.materialHighlightEmission,
                1000000,//Infinity
               GameParameters.Instance.materialHighlightOneBlinkDuration);
    }

    public virtual void StopHighlightBlink()
    {
        // Stops only the emission blink. If a fade-in has set overrideBlinking, the faded emission
        // is kept; otherwise all coroutines stop and the defaults are restored.
        if (co_blinkEmission != null)
        {
            StopCoroutine(co_blinkEmission);
        }

        if (overrideBlinking) return;

        StopHighlight();
    }

    public void BlinkTint(Color color, int numberOfBlinks, int blinkDuration)
    {
        // Blinks from white to color and back. The coroutine is not stored, so only
        // StopAllCoroutines, through StopHighlight, ends it early.
        if (gameObject.activeSelf)
        {

            StartCoroutine(BlinkCoroutine(
                Color.white, color, numberOfBlinks, blinkDuration / 1000f, SetTint));
        }
    }

    public virtual void BlinkEmission(float emission, int numberOfBlinks, int blinkDuration)
    {
        // On an inactive object the call is ignored rather than jumping to a value.
        if (gameObject.activeSelf)
        {

            if (co_blinkEmission != null)
            {
                StopCoroutine(co_blinkEmission);
            }

            co_blinkEmission = StartCoroutine(BlinkCoroutine(
                0, emission, numberOfBlinks, blinkDuration / 1000f, SetEmission));
        }
    }

    /// <summary>
    /// Each blink spends half of blinkDuration going from from to to and half coming back; for
    /// example 3 blinks of 0.4 s give three 0.2 s ramps each way, 1.2 s in all.
    /// </summary>
    protected IEnumerator BlinkCoroutine(Color from, Color to, int nbBlinks, float blinkDuration, System.Action<Color> BlinkFunction)
    {
        int i = nbBlinks;

        while (i > 0)
        {
            float startTime = Time.time;
            float timer = 0;

            while (timer < blinkDuration / 2)
            {
                BlinkFunction(Color.Lerp(from, to, timer / (blinkDuration / 2)));
                yield return null;
                timer = Time.time - startTime;
            }
            startTime = Time.time;
            timer = 0;

            while (timer < blinkDuration / 2)
            {
                BlinkFunction(Color.Lerp(to, from, timer / (blinkDuration / 2)));
                yield return null;
                timer = Time.time - startTime;
            }
            --i;
        }
        BlinkFunction(from);
    }

    /// <summary>
    /// Same timing as the Color version, but writes are skipped while overrideBlinking is set, so a
    /// fade-in owns the emission while the blink keeps counting.
    /// </summary>
    protected IEnumerator BlinkCoroutine(float from, float to, int nbBlinks, float blinkDuration, System.Action<float> BlinkFunction)
    {
        int i = nbBlinks;

        while (i > 0)
        {
            float startTime = Time.time;
            float timer = 0;

            while (timer < blinkDuration / 2)
            {
                if (!overrideBlinking)
                    BlinkFunction(Mathf.Lerp(from, to, timer / (blinkDuration / 2)));
                yield return null;
                timer = Time.time - startTime;
            }
            startTime = Time.time;
            timer = 0;

            while (timer < blinkDuration / 2)
            {
                if (!overrideBlinking)
                    BlinkFunction(Mathf.Lerp(to, from, timer / (blinkDuration / 2)));
                yield return null;
                timer = Time.time - startTime;
            }
            --i;
        }
    }

    /// <summary>
    /// Empty here; MultipleInstancedMaterialControl overrides it to collect its child controls.
    /// </summary>
    public virtual void CheckForMaterialsToControl()
    {

    }

}
