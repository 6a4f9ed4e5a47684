/*
 * Preset for lock picking: the number of active slots.
 */
using UnityEngine;

namespace ALSATO.MiniGames.LockPicking
{
	public class LockPickingMinigamePreset : MiniGamePreset
	{
		/// <summary>
		/// The Range attribute limits only inspector edits to 2–4.
		/// </summary>
		[Range(2, 4)]
		public int nbSlot;
	}
}
