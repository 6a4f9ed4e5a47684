/*
 * Empty preset type for the molecules minigame, adding nothing to MiniGamePreset.
 */
using UnityEngine;

namespace ALSATO.MiniGames.Molecules
{
    public class MoleculesMinigamePreset : MiniGamePreset
    {

    }
}
