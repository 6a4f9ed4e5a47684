/*
 * Shows one upgradable's price tag in the world and passes a purchase on to the shop. Shop assigns
 * upgradable and calls RefreshButton. That places the button at the upgradable's outline position,
 * orders its canvas by depth and picks the price tag sprite by whether coins cover the next
 * level's price. A click plays a sound and opens BuyUpgradePopup with this button. Buy shows the
 * bought effect, hands this button to Shop.BuyUpgradeFromShopButton and plays the purchase sound.
 */
using DG.Tweening;
using ALSATO.Audio;
using ALSATO.Bonus;
using ELRENOR;
using ELRENOR.Audio;
using ELRENOR.Core;
using PathologicalGames;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace ALSATO
{
    public class ShopButton : ELRENORMono
    {
        #region Fields

        [Header("Button")] [NotNull] [SerializeField] protected Canvas myCanvas = null;
        [NotNull] [SerializeField] protected RectTransform rectTransform = null;
        [SerializeField] protected Image objectOutline = null;
        
        [Header("Price Tag")]
        [SerializeField]
        protected TextMeshProUGUI textPrice = null;

        [SerializeField] protected Image priceTagImage = null;

        [Space(6)]
        [SerializeField]
        protected Sprite ableToBuySprite = null;
        [SerializeField] protected Sprite unableToBuySprite = null;

        [Header("SFX")] [SerializeField] protected AudioMixerGroup audioMixerGroup = null;
        [SerializeField] protected SFX onClickSFX = null;

        [Header("VFX")] [SerializeField] protected GameObject boughtVFX = null;

        /// <summary>
        /// Set by Shop.GenerateShopUI right after instantiation; RefreshButton does nothing while
        /// it is null.
        /// </summary>
        [HideInInspector] public IUpgradable upgradable;

        #endregion

        #region Build

        public void RefreshButton()
        {
            if (upgradable == null)
                return;

            // Unity null check on the ShopUpgrade asset for the next level to buy.
            if (!upgradable.AvailableUpgrades[upgradable.CurrentUpgradeLevel])
            {
                Debug.LogError("IUpgradable has a null ShopUgrade!", upgradable.GetGameObject());
                return;
            }

            Vector3 buttonPosition = upgradable.ShopOutlinePosition;
            var planeAnchor = upgradable.GetGameObject().GetComponent<PlaneAnchor>();
            if (planeAnchor)
                buttonPosition.z = planeAnchor.OffsetAnchor.WorldPosition.z;

            myCanvas.worldCamera = Camera.main;
            // The sorting order falls as z rises: z 2.35 gives -23 after truncation, and z -1
            // gives 10.
            myCanvas.sortingOrder = (int) (buttonPosition.z * -10);

            int price = upgradable.AvailableUpgrades[upgradable.CurrentUpgradeLevel].price;
            textPrice.text = price.ToString();
            // A price equal to the coin balance still shows the buyable sprite.
            priceTagImage.sprite = price > Currency.GetAvailableAmount(Currency.eCurrency.coin)
                ? unableToBuySprite
                : ableToBuySprite;
            if (upgradable.ShopOutlineSprite)
            {
                objectOutline.sprite = upgradable.ShopOutlineSprite;
                objectOutline.SetNativeSize();
            }

            transform.position = buttonPosition;
            priceTagImage.transform.position = upgradable.ShopPriceTagPosition;
        }

        public void OnButtonClicked()
        {
            SFXSingletonPlayer.StaticPlay(onClickSFX, audioMixerGroup);
            ShowBuyPopUp();
        }

        private void ShowBuyPopUp()
        {
            PopupManager.PopWindow<BuyUpgradePopup>(PopupManager.popupList.buyUpgradePopup).SetShopButton(this);
        }


        public void Buy()
        {
            // Moved out from under this button before buying, so the effect is not destroyed with
            // the button when the shop removes it.
            boughtVFX.transform.SetParent(transform.parent);
            boughtVFX.gameObject.SetActive(true);

            Shop.Instance.BuyUpgradeFromShopButton(this);

            SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<SoundParameters>.Instance.shopPurchaseSFX, ScriptableObjectSingleton<SoundParameters>.Instance.scoreAMG);
        }

        #endregion
    }
}
