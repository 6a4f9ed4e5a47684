/*
 * Defines Clue assets with a localized name, a localized description and a sprite, plus a
 * ClueManager singleton that holds a MatchManager reference.
 */
using ELRENOR;
using UnityEngine;

public class Clue : ScriptableObject
{
    [LocalizedText]
    public string clueName;
    [LocalizedText]
    public string clueDescription;
    public Sprite clueSprite;
}

public class ClueManager : Singleton<ClueManager>
{
    public MatchManager matchManager;
}
