/*
 * Holds the settings of the mental palace minigame. These are timing ranges limited to 0 to 10000,
 * good and bad word groups, a loss time ratio, a respawn probability for good words and a score
 * per good word. Each WordsDescriptions group turns its braced text into a list of Word entries,
 * where each word is tagged with a WordImportance matched by name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace ALSATO.MiniGames.MentalPalace
{
    using ELRENOR;
    using ELRENOR.Core;
    using System;
    using System.Linq;

    public class MentalPalaceMinigamePreset : MiniGamePreset
    {
        public string wordPositionsParent;
        [MinMaxRange(0, 10000)]
        public MinMaxRangeInt respawnTime;
        [MinMaxRange(0, 10000), SerializeField]
        public MinMaxRangeInt appearanceTimeRange;
        [MinMaxRange(0, 10000), SerializeField]
        public MinMaxRangeInt disappearanceTimeRange;
        [Space(16)]
        public WordsDescriptions goodWords;
        [Space(16)]
        public WordsDescriptions badWords;
        public float looseTimeRatio = 0.1f;
        [Range(0f, 1f)]
        public float goodWordRespawnProbability = 0.75f;
        public int scorePerGoodWord = 5;

        [Serializable]
        public class WordsDescriptions
        {
            public int startingCount = 0;
            public Color color;

            [TextArea(3, 15)]
            public string words;

            /// <summary>
            /// Splits on commas, spaces, newlines and tabs, trims each token, and drops tokens
            /// shorter than two characters. Duplicate words are kept.
            /// </summary>
            void AddWords(List<Word> words, string text, WordImportance importance)
            {
                foreach (string word in text.Split(',', ' ', '\n', '\t'))
                {
                    string w = word.Trim(' ', '\n', '\r', '\t');
                    if (w.Length >= 2)
                    {
                        words.Add(new Word
                        {
                            text = w,
                            importance = importance
                        });
                    }
                }
            }
            /// <summary>
            /// Splitting on braces alternates importance names and word runs. For example, "{High}
            /// alpha, beta {Low} gamma" gives ["", "High", " alpha, beta ", "Low", " gamma"]. The
            /// empty part is skipped. "High" claims the next part, alpha and beta, and "Low" claims
            /// gamma.
            /// </summary>
            public List<Word> CreateWordsList(WordImportance[] importances)
            {
                string[] parts = words.Split('{', '}');
                var wordList = new List<Word>(50);
                for (int i = 0; i < parts.Length; i++)
                {
                    string importanceName = parts[i].Trim(' ', '\n', '\r', '\t');
                    if (importanceName.Length < 2)
                        continue;
                    // This takes the first importance whose name contains the text, so "High" also
                    // matches a name like "VeryHigh" if that comes earlier. It yields null when
                    // none matches.
                    var importance = importances.FirstOrDefault(t => t.name.Contains(importanceName));
                    if (importance)
                    {
                        // Consumes the following part as this importance's words. If the
                        // importance name is the last part, nothing is added.
                        i++;
                        if (i < parts.Length)
                        {
                            string text = parts[i];
                            AddWords(wordList, text, importance);
                        }
                    }
                    else
                    {
                        // An unmatched part is only logged; it is not consumed, so the next part
                        // is treated as a name.
                        Debug.LogError("Could not find any defined importance containing '" + importanceName + "'");
                    }
                }
                return wordList;
            }
        }
    }
}
