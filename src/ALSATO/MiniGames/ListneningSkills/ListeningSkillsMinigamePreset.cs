/*
 * Preset for listening skills: the character to spawn, its idle clip, its facial expression, its
 * horizontal offset and the localized balloon sentence.
 */
using ELRENOR;
using UnityEngine;

namespace ALSATO.MiniGames.ListneningSkills
{
    public class ListeningSkillsMinigamePreset : MiniGamePreset
    {
        public Character character;
        public AnimationClip characterAnimation;
        public FacialExpression facialExpression;
        public float characterXOffset;
        [LocalizedText] public string balloonSentence;
    }
}
