/*
 * Abstract animator-state base that ties footprint states to FootprintMinigameWindow.
 */
using UnityEngine;

namespace ALSATO.MiniGames.Footprint
{
	public abstract class FootprintMinigameState : BaseMinigameState<FootprintMinigameWindow>
	{
	}
}
