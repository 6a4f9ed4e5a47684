/*
 * Base for puzzle pieces and slots, which share one static selection. SelectPuzzlePiece notifies
 * every registered part and then stores the new piece. Each part subscribes in OnEnable and can
 * leave with UnregisterFromSelection. Cleanup drops every subscriber and the selection. Being
 * static, this state is shared by all instances and outlives a single window.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ALSATO.MiniGames.Puzzle
{
    using ELRENOR;
    using ELRENOR.Core;

    [RequireComponent(typeof(Image))]
    public abstract class PuzzlePart : ELRENORMono
    {
        [NonSerialized, HideInInspector]
        public Image image;

        protected static PuzzlePiece selectedPuzzlePiece;

        static event Action<PuzzlePiece> onPuzzlePieceSelectionChange;

        protected static void SelectPuzzlePiece(PuzzlePiece puzzlePiece)
        {
            // Handlers are notified before the field is assigned, so during the call
            // selectedPuzzlePiece still holds the previous piece, and handlers compare against it.
            onPuzzlePieceSelectionChange?.Invoke(puzzlePiece);
            selectedPuzzlePiece = puzzlePiece;
        }
        protected abstract void OnPuzzlePieceSelected(PuzzlePiece newPuzzlePiece);

        protected virtual void OnEnable()
        {
            onPuzzlePieceSelectionChange += OnPuzzlePieceSelected;
            image = GetComponent<Image>();
        }
        protected void UnregisterFromSelection()
        {
            onPuzzlePieceSelectionChange -= OnPuzzlePieceSelected;
        }

        public static void Cleanup()
        {
            onPuzzlePieceSelectionChange = null;
            selectedPuzzlePiece = null;
        }
    }
}
