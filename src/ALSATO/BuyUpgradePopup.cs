/*
 * Shows a purchase confirmation popup for the next upgrade level of a shop button. It fills the
 * title, description, price and preview from that level's data, and swaps the buy button's sprite
 * and text material when the player lacks the coins. SetShopButton must be called before the buy
 * button is pressed, because OnBuyButtonPressed buys through the stored button. While enabled, the
 * popup closes itself when the shopping-finished event fires.
 */
namespace ALSATO
{
    using ELRENOR;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;

    public class BuyUpgradePopup : PopupBaseWindow
    {
        [Header("Buy Upgrade Popup")]
        [SerializeField] private TextMeshProUGUI title;
        [SerializeField] private TextMeshProUGUI description;

        [SerializeField] private TextMeshProUGUI price;

        [SerializeField] private Image upgradeImage;

        [SerializeField] private Button buyButton;
        [SerializeField] private TextMeshProUGUI buyButtonText;

        [Space(6)]
        [SerializeField] private Sprite ableToBuySprite;
        [SerializeField] private Sprite unableToBuySprite;
        
        [SerializeField] private Material ableToBuyTextMaterial;
        [SerializeField] private Material unableToBuyTextMaterial;

        private ShopButton shopButton;

        private void OnEnable()
        {
            GameEventSystem.Events.shoppingFinished.AddListener(Close, this);
        }

        private void OnDisable()
        {
            // Removes every listener this popup registered, so a disabled popup ignores
            // shoppingFinished until OnEnable adds it again.
            GameEventSystem.UnregisterFromAllEvents(this);
        }

        public void OnBuyButtonPressed()
        {
            SFXSingletonPlayer.StaticPlay(onClickedSFX, audioMixerGroup);
            shopButton.Buy();
            Close();
        }
        public void SetShopButton(ShopButton button)
        {
            shopButton = button;
            // Indexes the upgrade list by the current level, so the level must be below the list's
            // count; level 0 shows the first entry.
            InitWithBuyable(button.upgradable.AvailableUpgrades[button.upgradable.CurrentUpgradeLevel]);
        }

        private void InitWithBuyable(ShopUpgrade buyable)
        {
            title.text = Localization.Localize(buyable.title);
            description.text = Localization.Localize(buyable.description);
            price.text = buyable.price.ToString();

            upgradeImage.sprite = buyable.popupPreview;

            // A price of 120 with 100 coins disables the button, while equal values stay buyable.
            // The sprite and text material below read this state, so it must be set first.
            buyButton.interactable = buyable.price <= Currency.GetAvailableAmount(Currency.eCurrency.coin);
            buyButton.GetComponent<Image>().sprite = buyButton.interactable ? ableToBuySprite : unableToBuySprite; 
            buyButtonText.fontMaterial = buyButton.interactable ? ableToBuyTextMaterial : unableToBuyTextMaterial;
        }

    }
}
