/*
 * Word data for the mental palace: localized text paired with an importance asset whose font scale
 * enlarges the word.
 */
using System;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;
using Object = UnityEngine.Object;

namespace ALSATO.MiniGames.MentalPalace
{
    [Serializable]
    public class Word
    {
        [LocalizedText]public string text;
        public WordImportance importance;
    }
    
    public class WordImportance : ScriptableObject
    {
        public float textFontScale;
    }
}
