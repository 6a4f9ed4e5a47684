/*
 * Empty abstract base for mental palace animator states, typed to MentalPalaceMinigameWindow.
 */
using UnityEngine;

namespace ALSATO.MiniGames.MentalPalace
{
    public abstract class MentalPalaceMinigameState : BaseMinigameState<MentalPalaceMinigameWindow>
    {
    }
}
