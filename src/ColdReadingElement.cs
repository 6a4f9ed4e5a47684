/*
 * Asset pairing a sprite and description with a reference transform and a Top or Bottom placement.
 */
using UnityEngine;

public class ColdReadingElement : ScriptableObject
{
    public Sprite sprite;
    public string description;
    public RectTransform transformForPos;
    public Position position;

    public enum Position
    {
        Top,
        Bottom
    }
}
