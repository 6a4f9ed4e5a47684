/*
 * Asset that maps characters to the sound effect used as their pitch. GetCharacterPitch scans the
 * array and returns the first matching entry's SFX, or null when no entry matches.
 */
using ELRENOR;
using UnityEngine;

public class InterrogationCharactersPitch: ScriptableObject
{
    [System.Serializable]
    public struct CharacterPitch
    {
        [UnityEngine.SerializeField]
        public ALSATO.Character character;
        [UnityEngine.SerializeField]
        public SFX sfx;
    }
    public CharacterPitch[] characterPitches;


    public SFX GetCharacterPitch(ALSATO.Character character)
    {
        foreach (var pitch in characterPitches)
        {
            if (pitch.character == character)
            {
                return pitch.sfx;
            }
        }
        return null;
    }
}
