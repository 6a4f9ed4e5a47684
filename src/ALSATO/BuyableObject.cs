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

        bool originalsKept;

        public List<ShopUpgrade> AvailableUpgrades { get => availableUpgrades; set => availableUpgrades = value; }
        public int CurrentUpgradeLevel { get; set; }
        public Sprite ShopOutlineSprite { get => shopOutlineSprite; set => shopOutlineSprite = value; }
        public Vector2 ShopOutlinePosition { get => shopOutlinePosition; set => shopOutlinePosition = value; }
        public Vector2 ShopPriceTagPosition { get => shopPriceTagPosition; set => shopPriceTagPosition = value; }
        public Sprite OriginalSprite { get; set; }
        public Sprite OriginalOutlineSprite { get; set; }

        SpriteRenderer SpriteRenderer => GetComponent<SpriteRenderer>();

        public bool FullyUpgraded() => CurrentUpgradeLevel >= availableUpgrades.Count;

        public bool IsAvailableForGameplay() => CurrentUpgradeLevel > 0;

        public GameObject GetGameObject() => gameObject;

        public SimpleInstancedMaterialControl GetMaterialControler() => materialControler;

        public void ApplyUpgradeLevel(int upgrade)
        {
            if (!originalsKept)
            {
                originalsKept = true;
                OriginalSprite = SpriteRenderer ? SpriteRenderer.sprite : null;
                OriginalOutlineSprite = shopOutlineSprite;
            }
            ShopUpgrade shopUpgrade = availableUpgrades[upgrade];
            if (shopUpgrade.inGameSprite && SpriteRenderer) SpriteRenderer.sprite = shopUpgrade.inGameSprite;
            if (shopUpgrade.newShopOutlineSprite) shopOutlineSprite = shopUpgrade.newShopOutlineSprite;
            SetChildrenActive(shopUpgrade.childrenToActivate, true);
            SetChildrenActive(shopUpgrade.childrenToDeactivate, false);
            if (shopUpgrade.bonuses == null) return;
            foreach (Bonus.Bonus bonus in shopUpgrade.bonuses)
            {
                bonus.Apply();
            }
        }

        public void DisplayUpgradable(bool display = true)
        {
            if (materialControler) materialControler.SetObjectVisibility(display);
            else if (SpriteRenderer) SpriteRenderer.enabled = display;
        }

        public void ResetUpgrade()
        {
            for (int i = CurrentUpgradeLevel - 1; i >= 0; i--)
            {
                SetChildrenActive(availableUpgrades[i].childrenToActivate, false);
                SetChildrenActive(availableUpgrades[i].childrenToDeactivate, true);
            }
            CurrentUpgradeLevel = 0;
            if (originalsKept)
            {
                if (SpriteRenderer) SpriteRenderer.sprite = OriginalSprite;
                shopOutlineSprite = OriginalOutlineSprite;
            }
            DisplayUpgradable(false);
        }

        // The path from the root: stable between runs, without the purchase separators.
        public string GetIdentifier()
        {
            string id = name;
            for (Transform t = transformCached.parent; t; t = t.parent)
            {
                id = t.name + "/" + id;
            }
            return id.Replace(";", "").Replace(",", "");
        }

        void SetChildrenActive(List<string> childNames, bool active)
        {
            if (childNames == null) return;
            foreach (string childName in childNames)
            {
                Transform child = transformCached.Find(childName);
                if (child) child.gameObject.SetActive(active);
            }
        }
    }
}
