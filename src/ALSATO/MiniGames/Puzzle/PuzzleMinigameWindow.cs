/*
 * Sets up a puzzle round. It resets the shared selection state of PuzzlePart, activates one puzzle
 * by name under puzzleTransform, and activates each listed piece found anywhere under this window.
 * Close resets the shared state again before the base close. Every puzzle and piece name is
 * expected to exist under these transforms.
 */
using System;
using UnityEngine;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine.UI;
using UnityEngine.Serialization;

namespace ALSATO.MiniGames.Puzzle
{
    public class PuzzleMinigameWindow : MiniGameWindow
    { 
        [FormerlySerializedAs("pizzaTransform")]
        public Transform puzzleTransform;
        public Transform selectedPuzzleTransform;

        private PuzzleMiniGamePreset selectedGame;

        private MiniGame minigame;

        public override Type PresetType => typeof(PuzzleMiniGamePreset);

        public override void InitMiniGameWindow(MiniGame owner, Customer customer, MiniGamePreset preset)
        {
            minigame = owner;
            // Cleanup runs before anything is activated, so parts enabled below subscribe to a
            // fresh static event.
            PuzzlePart.Cleanup();

            selectedGame = this.BaseInit<PuzzleMiniGamePreset, PuzzleState, PuzzleMinigameWindow>(owner, customer, preset);

            var puzzleName = selectedGame.GetAPuzzle();

            selectedPuzzleTransform = puzzleTransform.FindRecursive(puzzleName);
            selectedPuzzleTransform.gameObject.SetActive(true);

            // Enable all available puzzle pieces
            foreach (var pieceName in selectedGame.availablePuzzlePieces)
            {
                var t = transform.FindRecursive(pieceName);
                if (!t.gameObject.activeSelf)
                {
                    t.gameObject.SetActive(true);
                }
            }
        }
        public override void Close()
        {
            PuzzlePart.Cleanup();
            base.Close();
        }
    }
}
