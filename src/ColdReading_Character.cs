/*
 * Asset linking a Character, its animation clip and its ColdReadingElement entries.
 */
using UnityEngine;
using ALSATO;

public class ColdReading_Character : ScriptableObject
{
    public Character character;
    public AnimationClip characterAnimation;
    public ColdReadingElement[] elements;
}
