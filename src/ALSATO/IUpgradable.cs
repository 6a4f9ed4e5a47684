/*
 * Contract for objects that can be upgraded in the shop. It covers the available upgrades and the
 * current level, display and gameplay availability, the placement of the shop outline and price
 * tag, and the original sprites.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ALSATO
{
    public interface IUpgradable
    {
        List<ShopUpgrade> AvailableUpgrades { get; set; }
        int CurrentUpgradeLevel { get; set; }
        bool FullyUpgraded();
        void ApplyUpgradeLevel(int upgrade);
        /// <summary>
        /// The display parameter defaults to true, so a call with no argument shows the object.
        /// </summary>
        void DisplayUpgradable(bool display = true);
        bool IsAvailableForGameplay();

        void ResetUpgrade();

        Sprite ShopOutlineSprite { get; set; }
        Vector2 ShopOutlinePosition { get; set; }
        Vector2 ShopPriceTagPosition { get; set; }
        GameObject GetGameObject();
        SimpleInstancedMaterialControl GetMaterialControler();
        string GetIdentifier();
        Sprite OriginalSprite { get; set; }
        Sprite OriginalOutlineSprite { get; set; }
    }
}
