/*
 * Preset that lists the candidate puzzle names, one of which GetAPuzzle returns through
 * GetElementAtRandomIndex, and the names of the pieces to enable.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace ALSATO.MiniGames.Puzzle
{
    using ELRENOR.Core;

    public class PuzzleMiniGamePreset : MiniGamePreset
    {
        // Serialized
        [SerializeField]
        [FormerlySerializedAs("possibleRecipes")]
        string[] possiblePuzzles;

        [SerializeField]
        [FormerlySerializedAs("availableIngredients")]
        public string[] availablePuzzlePieces;

        public string GetAPuzzle()
        {
            return possiblePuzzles.GetElementAtRandomIndex();
        }

    }
}
