/*
 * A symbol to find: its whole sprite, and the pieces shown around it (a piece whose sprite name holds "Fake" does
 * not belong to it).
 */
using UnityEngine;

namespace ALSATO.MiniGames.Symbols
{
    public class SymbolMaster_Preset : ScriptableObject
    {
        public Sprite mainSprite;
        public Sprite[] symbols;
    }
}
