/*
 * Preset holding the chromatography tile set and how many tiles to show.
 */
using UnityEngine;

namespace ALSATO.MiniGames.Chromatography
{
    public class ChromatographyMinigamePreset : MiniGamePreset
    {
        public Chromatography_TilesSet tileSet;
        /// <summary>
        /// Range only constrains the inspector field; tiles beyond index 5 are not handled by the
        /// window.
        /// </summary>
        [Range(3, 6)]
        public int tilesAmount;
    } 
}
