/*
 * Preset data for the footprint minigame: footprint sprites and one shape sprite.
 */
using UnityEngine;

namespace ALSATO.MiniGames.Footprint
{
	public class FootprintMinigamePreset : MiniGamePreset
	{
		public Sprite[] footprints;
		public Sprite shape;
	}
}
