/*
 * During the placing phase, waits until every piece that some slot under the chosen puzzle expects
 * has been fully placed. At that point it sets the animator's "finished" trigger.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ALSATO.MiniGames.Puzzle
{
    using Random = UnityEngine.Random;

    public class PuzzleSetPieceState : PuzzleState
    {
        HashSet<PuzzlePiece> wantedPuzzlePieces;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // A set is used, so a piece that serves several slots is awaited once; only active
            // slots are collected.
            wantedPuzzlePieces = new HashSet<PuzzlePiece>();
            foreach (var slot in _context.selectedPuzzleTransform.GetComponentsInChildren<PuzzleSlot>())
            {
                wantedPuzzlePieces.Add(slot.puzzlePiece);
            }

            // Register to the finished event of every wanted puzzle piece
            foreach (var puzzlePiece in wantedPuzzlePieces)
            {
                puzzlePiece.OnFinished.AddListener(() => OnPuzzlePieceFinished(animator, puzzlePiece));
            }
        }

        void OnPuzzlePieceFinished(Animator animator, PuzzlePiece puzzlePiece)
        {
            // Remove returns false for a piece already handled, so only the first finish of each
            // piece counts toward victory.
            if (wantedPuzzlePieces.Remove(puzzlePiece))
            {
                if (wantedPuzzlePieces.Count == 0)
                {
                    Victory(animator);
                }
            }
        }
        void Victory(Animator animator)
        {
            animator.SetTrigger("finished");
        }
    }
}
