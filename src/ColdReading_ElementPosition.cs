/*
 * A clickable element that reports to its cold reading window and then removes itself when its
 * animation finishes. The first click calls ValidateElement and sets canBeDestroyed. Later clicks
 * are ignored, and the next OnAnimationFinished call destroys the object.
 */
using UnityEngine;
using UnityEngine.UI;
using ALSATO;
using ALSATO.MiniGames.ColdReading;

public class ColdReading_ElementPosition : MonoBehaviour
{
    [HideInInspector]
    public CharacterBodyType bodyType;

    [HideInInspector]
    public bool canBeDestroyed;

    [HideInInspector]
    public ColdReadingMinigameWindow context;

    public void OnAnimationFinished()
    {
        if (canBeDestroyed)
        {
            Destroy(gameObject);
        }
    }

    public void OnClicked()
    {
        if (canBeDestroyed) return;
        context.ValidateElement();
        canBeDestroyed = true;
    }
}
