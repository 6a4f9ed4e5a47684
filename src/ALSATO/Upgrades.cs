/*
 * What the shop's upgradable objects (station buttons and bought objects) share: showing an upgrade level (its
 * sprite and outline, the children it switches on or off, its bonuses), taking the upgrades back, and the
 * object's identifier in the saved purchases.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ALSATO
{
    public static class Upgrades
    {
        /// <summary>
        /// Applies only the upgrade at index level, not the levels below it, and level must index
        /// AvailableUpgrades. originalsKept is passed by ref so the caller's flag records that the
        /// original sprites were saved.
        /// </summary>
        public static void ApplyLevel(IUpgradable upgradable, SpriteRenderer renderer, ref bool originalsKept, int level)
        {
            // The originals are saved once, so later levels cannot overwrite the pre-upgrade
            // sprite and outline that Reset restores.
            if (!originalsKept)
            {
                originalsKept = true;
                upgradable.OriginalSprite = renderer ? renderer.sprite : null;
                upgradable.OriginalOutlineSprite = upgradable.ShopOutlineSprite;
            }
            ShopUpgrade shopUpgrade = upgradable.AvailableUpgrades[level];
            // An upgrade without a sprite or outline keeps the current one.
            if (shopUpgrade.inGameSprite && renderer)
            {
                renderer.sprite = shopUpgrade.inGameSprite;
            }
            if (shopUpgrade.newShopOutlineSprite)
            {
                upgradable.ShopOutlineSprite = shopUpgrade.newShopOutlineSprite;
            }
            Transform root = upgradable.GetGameObject().transform;
            SetChildrenActive(root, shopUpgrade.childrenToActivate, true);
            SetChildrenActive(root, shopUpgrade.childrenToDeactivate, false);
            // Each call applies the level's bonuses. A null list counts as empty.
            foreach (Bonus.Bonus bonus in shopUpgrade.bonuses ?? new List<Bonus.Bonus>())
            {
                bonus.Apply();
            }
        }

        public static void Reset(IUpgradable upgradable, SpriteRenderer renderer, bool originalsKept)
        {
            Transform root = upgradable.GetGameObject().transform;
            // Undoes the child toggles from the highest applied level down to 0. For example,
            // CurrentUpgradeLevel 2 reverses index 1 and then index 0, so a child touched by both
            // ends as level 0's reversal leaves it.
            for (int i = upgradable.CurrentUpgradeLevel - 1; i >= 0; i--)
            {
                SetChildrenActive(root, upgradable.AvailableUpgrades[i].childrenToActivate, false);
                SetChildrenActive(root, upgradable.AvailableUpgrades[i].childrenToDeactivate, true);
            }
            upgradable.CurrentUpgradeLevel = 0;
            // Sprites are restored only if ApplyLevel saved them; otherwise the renderer keeps its
            // current sprite.
            if (originalsKept)
            {
                if (renderer)
                {
                    renderer.sprite = upgradable.OriginalSprite;
                }
                upgradable.ShopOutlineSprite = upgradable.OriginalOutlineSprite;
            }
        }

        // The path from the root: stable between runs, without the separators of the saved purchases.
        public static string Identifier(Transform transform)
        {
            // Builds the path from the root. For example, "Lamp" under "Shop" under "Room" gives
            // "Room/Shop/Lamp", and a name "Desk,1" becomes "Desk1".
            string id = transform.name;
            for (Transform t = transform.parent; t; t = t.parent)
            {
                id = t.name + "/" + id;
            }
            return id.Replace(";", "").Replace(",", "");
        }

        static void SetChildrenActive(Transform root, List<string> childNames, bool active)
        {
            foreach (string childName in childNames ?? new List<string>())
            {
                // Transform.Find resolves the name relative to root, so a nested path such as
                // "A/B" works. Names that match no child are skipped.
                Transform child = root.Find(childName);
                if (child)
                {
                    child.gameObject.SetActive(active);
                }
            }
        }
    }
}
