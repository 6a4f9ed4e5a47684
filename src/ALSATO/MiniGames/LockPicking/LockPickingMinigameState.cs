/*
 * Abstract animator-state base that ties lock-picking states to LockPickingMinigameWindow.
 */
using UnityEngine;

namespace ALSATO.MiniGames.LockPicking
{
	public abstract class LockPickingMinigameState : BaseMinigameState<LockPickingMinigameWindow>
	{
	}
}
