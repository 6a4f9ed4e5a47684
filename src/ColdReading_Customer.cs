/*
 * SetPosition tweens only the object's world y to the bottom or top marker over 0.3 seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ColdReading_Customer : MonoBehaviour
{
    [SerializeField]
    Transform topPosition;

    [SerializeField]
    Transform bottomPosition;

    public void SetPosition(bool bottom)
    {
        transform.DOMoveY(bottom ? bottomPosition.position.y : topPosition.position.y, .3f);
    }
}
