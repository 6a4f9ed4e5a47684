/*
 * Lets one control drive a group of SimpleInstancedMaterialControl components: each override
 * applies the effect to itself through the base class, then repeats it on every controlled child.
 * On enable, when autoFindControls is set, the list is rebuilt from the whole hierarchy below,
 * inactive objects included, leaving this component out. Calls reach only children that still
 * exist and are active in the hierarchy at call time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MultipleInstancedMaterialControl : SimpleInstancedMaterialControl
{
    [SerializeField]
    bool autoFindControls = true;
    [SerializeField]
    List<SimpleInstancedMaterialControl> controlled;


    public override void CheckForMaterialsToControl()
    {
        // GetComponentsInChildren includes this object's own component, so a length of 1 means
        // there are no others and the list is cleared.
        var components = GetComponentsInChildren<SimpleInstancedMaterialControl>(includeInactive: true);

        if (components.Length <= 1)
        {
            controlled = null;
            return;
        }

        // The capacity excludes this component, which the loop below skips.
        controlled = new List<SimpleInstancedMaterialControl>(components.Length - 1);

        foreach (var c in components)
        {
            if (c == this) continue;
            controlled.Add(c);
        }
    }


    /// <summary>
    /// A null list means no children. Destroyed entries and entries inactive in the hierarchy are
    /// skipped on every call, so a stale list causes no errors.
    /// </summary>
    void OnAll(Action<SimpleInstancedMaterialControl> action)
    {
        if (controlled is null) return;

        for (int i = 0; i < controlled.Count; i++)
        {
            var c = controlled[i];

            if (c && c.gameObject.activeInHierarchy)
            {
                action(c);
            }
        }
    }

    /// <summary>
    /// Rebuilt on each enable, replacing any list set in the inspector whenever autoFindControls is
    /// true.
    /// </summary>
    void OnEnable()
    {
        if (autoFindControls)
        {
            CheckForMaterialsToControl();
        }
    }

    public override void FadeInEmission(float emissionValue, int fadeDuration)
    {
        // The base call runs the effect on this object first, and the children then get the same
        // arguments; the other overrides below follow the same order.
        base.FadeInEmission(emissionValue, fadeDuration);

        OnAll(c => { c.FadeInEmission(emissionValue, fadeDuration); });
    }

    public override void FadeOutEmission(float emissionValue, int fadeDuration)
    {
        base.FadeOutEmission(emissionValue, fadeDuration);

        OnAll(c => { c.FadeOutEmission(emissionValue, fadeDuration); });
    }

    public override void SetDefaultTintAndApply(Color color)
    {
        base.SetDefaultTintAndApply(color);

        OnAll(control => { control.SetDefaultTintAndApply(color); });
    }

    public override void ShowObject()
    {
        base.ShowObject();

        OnAll(control => { control.ShowObject(); });
    }


    public override void SetObjectVisibility(bool show)
    {
        base.SetObjectVisibility(show);

        OnAll(c => { c.SetObjectVisibility(show); });
    }

    public override void ErrorBlink()
    {
        base.ErrorBlink();

        OnAll(c => { c.ErrorBlink(); });
    }

    public override void HighlightBlink()
    {
        base.HighlightBlink();

        OnAll(c => { c.HighlightBlink(); });
    }

    public override void StopHighlightBlink()
    {
        base.StopHighlightBlink();

        OnAll(c => { c.StopHighlightBlink(); });
    }

    public override void BlinkEmission(float emission, int numberOfBlinks, int blinkDuration)
    {
        base.BlinkEmission(emission, numberOfBlinks, blinkDuration);

        OnAll(c => { c.BlinkEmission(emission, numberOfBlinks, blinkDuration); });
    }
}
