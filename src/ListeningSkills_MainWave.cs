/*
 * Holds the wave's RectTransform, fetched on each enable, plus the mask and additive-wave rects.
 */
using UnityEngine;

public class ListeningSkills_MainWave : MonoBehaviour
{
    [HideInInspector]
    public RectTransform rect;
    public RectTransform mask;
    public RectTransform additiveWave;
    private void OnEnable() {
        rect = GetComponent<RectTransform>();
    }
}
