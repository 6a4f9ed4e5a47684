/*
 * A world object bought in the shop. Each upgrade applied shows its sprite and shop outline, switches the named
 * children on or off and applies its bonuses. Outside the shop the object shows only once bought.
 */
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;

namespace ALSATO
{
    public class BuyableObject : ELRENORMono, IUpgradable
    {
        [SerializeField] List<ShopUpgrade> availableUpgrades = new List<ShopUpgrade>();
        [SerializeField] Sprite shopOutlineSprite;
        [SerializeField] Vector2 shopOutlinePosition;
        [SerializeField] Vector2 shopPriceTagPosition;
        [SerializeField] SimpleInstancedMaterialControl materialControler;

        /// <summary>
        /// Passed by ref to Upgrades.ApplyLevel, which may change it, and only read by
        /// ResetUpgrade.
        /// </summary>
        bool originalsKept;

        public List<ShopUpgrade> AvailableUpgrades { get => availableUpgrades; set => availableUpgrades = value; }
        /// <summary>
        /// Level 0 means not bought; with 3 upgrades, level 3 is fully upgraded.
        /// </summary>
        public int CurrentUpgradeLevel { get; set; }
        public Sprite ShopOutlineSprite { get => shopOutlineSprite; set => shopOutlineSprite = value; }
        public Vector2 ShopOutlinePosition { get => shopOutlinePosition; set => shopOutlinePosition = value; }
        public Vector2 ShopPriceTagPosition { get => shopPriceTagPosition; set => shopPriceTagPosition = value; }
        public Sprite OriginalSprite { get; set; }
        public Sprite OriginalOutlineSprite { get; set; }

        /// <summary>
        /// Looked up on every access; null when the object has no SpriteRenderer.
        /// </summary>
        SpriteRenderer SpriteRenderer => GetComponent<SpriteRenderer>();

        /// <summary>
        /// With an empty upgrade list this is already true at level 0.
        /// </summary>
        public bool FullyUpgraded() => CurrentUpgradeLevel >= availableUpgrades.Count;

        public bool IsAvailableForGameplay() => CurrentUpgradeLevel > 0;

        public GameObject GetGameObject() => gameObject;

        public SimpleInstancedMaterialControl GetMaterialControler() => materialControler;

        public void ApplyUpgradeLevel(int upgrade) => Upgrades.ApplyLevel(this, SpriteRenderer, ref originalsKept, upgrade);

        public void DisplayUpgradable(bool display = true)
        {
            // The material controller takes precedence; the sprite renderer is toggled only when
            // there is no controller, and with neither nothing happens.
            if (materialControler) materialControler.SetObjectVisibility(display);
            else if (SpriteRenderer) SpriteRenderer.enabled = display;
        }

        public void ResetUpgrade()
        {
            Upgrades.Reset(this, SpriteRenderer, originalsKept);
            // After a reset the object is hidden until it is shown again.
            DisplayUpgradable(false);
        }

        public string GetIdentifier() => Upgrades.Identifier(transformCached);
    }
}
