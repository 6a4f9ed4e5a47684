/*
 * Asset grouping hair-and-skin color pairs, chosen by a color index's sub.
 */
using UnityEngine;

namespace ALSATO
{
    public class CharacterColorsSet : ScriptableObject
    {
        public HairAndSkinColor[] colors;
    }
}
