/*
 * What a flavour of the smell-skills mini-game shows in the result slot once it is found.
 */
using ELRENOR;
using UnityEngine;

public class SmellSkills_FlavourData : ScriptableObject
{
    public Sprite sprite;
    [LocalizedText]
    public string description;
}
