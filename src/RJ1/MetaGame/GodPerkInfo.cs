/*
 * What the temple screen shows of a god: its name (as in the perks), icon, one sprite per perk level
 * and the picture of its tip.
 */
using System;
using UnityEngine;

namespace RJ1.MetaGame
{
    [Serializable]
    public class GodPerkInfo
    {
        public string godName;
        public Sprite godIcon;
        public Sprite[] perLevelSprite = new Sprite[4];
        public Sprite tipSprite;
    }
}
