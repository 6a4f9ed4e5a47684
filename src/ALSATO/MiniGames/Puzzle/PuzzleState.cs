/*
 * Empty abstract base for puzzle animator states, typed to PuzzleMinigameWindow.
 */
using UnityEngine;

namespace ALSATO.MiniGames.Puzzle
{
    public abstract class PuzzleState : BaseMinigameState<PuzzleMinigameWindow>
    {
    }
}
