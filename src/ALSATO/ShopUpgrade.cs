/*
 * Describes one buyable upgrade level as a ScriptableObject asset: coin price, localized title and
 * description, sprites, names of children to toggle, and granted bonuses. Shop reads its price by
 * level index.
 */
using System.Collections.Generic;
using ALSATO.Bonus;
using ELRENOR;
using UnityEngine;

namespace ALSATO
{
    [System.Serializable]
    public class ShopUpgrade : ScriptableObject
    {
        public int price;
        [LocalizedText] public string title;
        [TextArea] [LocalizedText] public string description;
        public Sprite popupPreview;
        public Sprite inGameSprite;
        public List<string> childrenToActivate;
        public List<string> childrenToDeactivate;
        public Sprite newShopOutlineSprite;
        public Sprite balloonSprite;
        public List<Bonus.Bonus> bonuses;
    }
}
