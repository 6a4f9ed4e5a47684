/*
 * Empty abstract base for molecules animator states, typed to MoleculesMinigameWindow.
 */
using UnityEngine;

namespace ALSATO.MiniGames.Molecules
{
    public abstract class MoleculesMinigameState : BaseMinigameState<MoleculesMinigameWindow>
    {
    }
}
