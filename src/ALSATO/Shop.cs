/*
 * Runs the between-levels upgrade shop and stores what was bought per location. StartShop
 * instantiates the shop prefab into the MainFrame scene and raises openShop. The new instance,
 * subscribed in OnEnable, answers with InitShop: it blocks pointer input, collects the scene's
 * upgradables that still have levels to buy, and either builds one ShopButton per upgradable or
 * finishes at once when there is nothing to buy. BuyUpgradeFromShopButton applies and counts one
 * level, saves every upgradable's level for the location, then spends coins. Saved purchases are
 * "identifier;level" entries joined by commas, and LoadAndApplyLocationPurchases replays them onto
 * the scene's upgradables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DG.Tweening;
using ALSATO.Audio;
using ALSATO.Bonus;
using ALSATO.LevelScheduling;
using ELRENOR;
using ELRENOR.Audio;
using ELRENOR.Core;
using ELRENOR.Utils;
using PathologicalGames;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

namespace ALSATO
{
    public class Shop : ELRENORMono
    {
        /// <summary>
        /// Set by StartShop to the instance it creates; the cheats check it before use.
        /// </summary>
        public static Shop Instance;

        public ShopButton upgradePriceTagPrefab;

        [Space(6)] [SerializeField] private Canvas shopCanvas = null;
        [SerializeField] private TextMeshProUGUI textLevelNumber = null;
        [SerializeField] private TextMeshProUGUI textMoneyNumber = null;

        [Header("SFX")] [SerializeField] protected AudioMixerGroup audioMixerGroup = null;

        /// <summary>
        /// Buttons currently alive in the UI. RemoveShopButton and DestroyAllShopButtons keep this
        /// list in step with the objects they destroy.
        /// </summary>
        protected internal List<ShopButton> shopButtons = new List<ShopButton>();
        /// <summary>
        /// Upgradables offered this session, meaning those not yet fully upgraded. Filled by
        /// FindPurchasableUpgradables and reordered by SortUpgradablesByDepth.
        /// </summary>
        protected List<IUpgradable> upgradables = new List<IUpgradable>();
        /// <summary>
        /// Created on first use in GenerateShopUI and reused on later calls.
        /// </summary>
        private Transform upgradablesParent;


        public void RefreshShopAfterMoneyChange(Currency.eCurrency currency)
        {
            // The currency argument is not read. The label always shows the coin balance, and
            // every button picks its price tag sprite again.
            textMoneyNumber.text = Currency.GetAvailableAmount(Currency.eCurrency.coin).ToString();
            RefreshShopButtons();
        }

        protected void Awake()
        {
            // Hidden until GenerateShopUI has something to show.
            shopCanvas.enabled = false;
        }

        private void OnEnable()
        {
            // Passing this as owner lets OnDisable remove both listeners with
            // UnregisterFromAllEvents.
            GameEventSystem.Events.openShop.AddListener(InitShop, this);
            GameEventSystem.Events.OnCurrencyChange.AddListener(RefreshShopAfterMoneyChange, this);
        }

        private void OnDisable()
        {
            GameEventSystem.UnregisterFromAllEvents(this);
        }

        /// <summary>
        /// Initialize the shop scene
        /// </summary>
        public void InitShop()
        {
            // This block is lifted in ShoppingFinished, reached either below or later through the
            // play button.
            Singleton<PointerManager>.Instance.SetBlockTo((int)ALSATOPointerManager.eALSATOBlockedBy.Shop, true);
            Singleton<MusicManager>.Instance.Play(ScriptableObjectSingleton<SoundParameters>.Instance.enteringShopMusic, true);

            FindPurchasableUpgradables();

            if (upgradables.Any())
            {
                GameEventSystem.Events.startOfShop.Invoke();
                GenerateShopUI();
            }
            else
            {
                // With nothing to buy, the shop closes immediately, still releasing the pointer
                // block and raising shoppingFinished.
                ShoppingFinished();
            }
        }

        protected void FindPurchasableUpgradables()
        {
            List <IUpgradable> upgradableToCheck = FindValidUpgradables();
            
            upgradables.Clear();
         
            // Walking backwards reverses the order from FindValidUpgradables;
            // SortUpgradablesByDepth sets the final order later.
            for (int i = upgradableToCheck.Count - 1; i >= 0; --i)
            {
                if (upgradableToCheck[i].FullyUpgraded() == false)
                {
                    upgradables.Add(upgradableToCheck[i]);
                }
            }
        }

        /// <summary>
        /// Selection sort by world z, ascending. The list is copied reversed, then each pass moves
        /// the smallest remaining z into upgradables, which is quadratic in the count. The z values
        /// 5, 1 and 3 come out as 1, 3, 5, and among equal depths the first one met by the backward
        /// scan goes first.
        /// </summary>
        protected void SortUpgradablesByDepth()
        {
            if (upgradables == null || upgradables.Count < 2) return;

            List<IUpgradable> upgradablesTemp = new List<IUpgradable>(upgradables.Count);
            for (int i = upgradables.Count - 1; i >= 0; --i)
            {
                upgradablesTemp.Add(upgradables[i]);
            }
            upgradables.Clear();

            while (upgradablesTemp.Count > 0)
            {
                float minDepth = float.MaxValue;
                float depth;
                int indexOfDepth = 0;

                for (int i = upgradablesTemp.Count - 1; i >= 0; --i)
                {
                    depth = upgradablesTemp[i].GetGameObject().transform.position.z;
                    if (depth < minDepth)
                    {
                        minDepth = depth;
                        indexOfDepth = i;
                    }
                }

                upgradables.Add(upgradablesTemp[indexOfDepth]);
                upgradablesTemp.RemoveAt(indexOfDepth);
            }
        }


        protected void GenerateShopUI()
        {
            shopCanvas.enabled = true;

            // Level number padded to two digits, so 7 shows as "07".
            textLevelNumber.text = Singleton<LevelScheduler>.Instance.CurrentLevel.levelNumber.ToString("00");
            textMoneyNumber.text = Currency.GetAvailableAmount(Currency.eCurrency.coin).ToString();

            SortUpgradablesByDepth();
            shopButtons.Clear();

            if (!upgradablesParent)
            {
                var go = new GameObject("UpgradablesParent");
                upgradablesParent = go.transform;
                // Parented to the shop's own parent, so the buttons sit beside the shop object
                // instead of under it.
                upgradablesParent.SetParent(transform.parent);
            }

            // Iterating backwards over the sorted list creates buttons from the largest z to the
            // smallest: for z values 1, 3 and 5 the order is 5, 3, 1. Each upgradable is displayed
            // for the shop even if it is hidden during play.
            for (int i = upgradables.Count - 1; i >= 0; --i)
            {
                upgradables[i].DisplayUpgradable(true);

                ShopButton shopButton = Instantiate(upgradePriceTagPrefab, upgradablesParent);
                shopButton.upgradable = upgradables[i];
                shopButtons.Add(shopButton);
            }

            // Position, price and sprite are set here and on later refreshes, not at
            // instantiation.
            RefreshShopButtons();
        }

        protected void RefreshShopButtons()
        {
            for (int i = shopButtons.Count - 1; i >= 0; --i)
            {
                shopButtons[i].RefreshButton();
            }
        }

        private void DestroyAllShopButtons()
        {
            for (int i = shopButtons.Count - 1; i >= 0; --i)
            {
                Destroy(shopButtons[i].gameObject);
            }

            // Destroy takes effect later in the frame, while clearing the list drops the
            // references now.
            shopButtons.Clear();
        }

        public void RemoveShopButton(ShopButton button)
        {
            Destroy(button.gameObject);
            shopButtons.Remove(button);
        }

        public void OnShopPlayButtonPressed()
        {
            ShoppingFinished();

            GC.Collect();
        }

        protected void ShoppingFinished()
        {
            // Only upgradables not available for gameplay are hidden again; the rest keep the
            // visibility set in GenerateShopUI.
            for (int i = upgradables.Count - 1; i >= 0; --i)
            {
                if (!upgradables[i].IsAvailableForGameplay())
                {
                    upgradables[i].DisplayUpgradable(false);
                }
            }

            shopCanvas.enabled = false;
            DestroyAllShopButtons();

            Singleton<PointerManager>.Instance.SetBlockTo((int)ALSATOPointerManager.eALSATOBlockedBy.Shop, false);


            GameEventSystem.Events.shoppingFinished.Invoke();
        }

        public void BuyUpgradeFromShopButton(ShopButton shopButton)
        {
            var upgradable = shopButton.upgradable;
            // CurrentUpgradeLevel counts bought levels and also indexes the next one to sell. With
            // prices 100 and 250, the first purchase costs 100, applies level 0 and moves the
            // counter to 1, and the next costs 250. Unaffordable or negative prices return before
            // anything changes.
            var price = upgradable.AvailableUpgrades[upgradable.CurrentUpgradeLevel].price;
            if (price > Currency.GetAvailableAmount(Currency.eCurrency.coin) || price < 0) return;

            upgradable.ApplyUpgradeLevel(upgradable.CurrentUpgradeLevel);
            // The increment must come before GeneratePurchaseList below, which reads the new level
            // into the save.
            upgradable.CurrentUpgradeLevel++;
            //Restart Material emission, so that the effect is also applied to the the grey Materials
            if (upgradable.GetMaterialControler() != null)
            {
                upgradable.GetMaterialControler().BlinkEmission(0.5f, 4, 200);
            }

            if (upgradable.FullyUpgraded())
            {
                // A fully upgraded upgradable loses its button at once. ShopButton.Buy has already
                // moved the bought effect out from under the button.
                RemoveShopButton(shopButton);
            }

            // Saves every upgradable in the scene under the current level's location, not just
            // this one, before the coins are spent.
            SaveLocationPurchases(Singleton<LevelScheduler>.Instance.CurrentLevel.location.name, GeneratePurchaseList());

            Currency.Spend(Currency.eCurrency.coin, price);

            // Listeners receive the upgradable after both its level and the coin balance have
            // changed.
            GameEventSystem.Events.upgradeBought.Invoke(upgradable);
        }

        protected static List<IUpgradable> FindAllUpgradables()
        {
            var detectedUpgradables = new List<IUpgradable>();

          
            // FindObjectsOfType returns only active objects, so the two named roots below are also
            // searched with inactive children included. A missing root is skipped.
            detectedUpgradables.AddRange(FindObjectsOfType<GameButton>());
            detectedUpgradables.AddRange(FindObjectsOfType<BuyableObject>());
            
            string[] locationParentTags = {"_____LD", "_____ENVIRONMENT_____"};
            for (int i = 0; i < locationParentTags.Length; ++i)
            {
                var locationRoot = GameObject.Find(locationParentTags[i]);
                if (locationRoot)
                {
                    detectedUpgradables.AddRange(locationRoot.GetComponentsInChildren<GameButton>(true));
                    detectedUpgradables.AddRange(locationRoot.GetComponentsInChildren<BuyableObject>(true));
                }
            }

            //Distinct
            var upgradablesWithUpgrade = new List<IUpgradable>();
            for (int i = detectedUpgradables.Count - 1; i >= 0; --i)
            {
                if (detectedUpgradables[i].AvailableUpgrades != null &&
                    detectedUpgradables[i].AvailableUpgrades.Count >= 1)
                {
                    upgradablesWithUpgrade.Add(detectedUpgradables[i]);
                }
            }

            // Objects found both ways appear twice and are merged by Distinct. Only upgradables
            // with at least one entry in AvailableUpgrades are kept.
            return upgradablesWithUpgrade.Distinct().ToList();
        }

        protected static List<IUpgradable> FindValidUpgradables()
        {
            //Get all upgradables and remove those that are unsuited for this level!
            var allUpgradables = FindAllUpgradables();
            List<IUpgradable> validUpgradables = new List<IUpgradable>();
            for (int i = allUpgradables.Count - 1; i >= 0; --i)
            {
                if (allUpgradables[i].AvailableUpgrades != null && allUpgradables[i].AvailableUpgrades.Count >= 1)
                {
                    var visibility = allUpgradables[i].GetGameObject().GetComponent<LevelVisibility>();
                    // Upgradables whose LevelVisibility hides them in the current level are
                    // dropped; ones without that component are kept.
                    if (visibility && visibility.ShouldHide(Singleton<LevelScheduler>.Instance.CurrentLevel))
                    {
                        continue;
                    }
                    else
                    {
                        validUpgradables.Add(allUpgradables[i]);
                    }
                }
            }

            // The result is in reverse order of FindAllUpgradables.
            return validUpgradables;
        }

        protected List<Purchase> GeneratePurchaseList()
        {
            var upgradables = FindAllUpgradables();
            List<Purchase> purchases = new List<Purchase>();

            // One entry per upgradable in the scene, including those still at level 0, so each
            // save rewrites the whole location state.
            for (int i = upgradables.Count - 1; i >= 0; --i)
            {
                purchases.Add(new Purchase(upgradables[i]));
            }

            return purchases;
        }

        public static void LoadAndApplyLocationPurchases(string locationName)
        {
            List<Purchase> purchases = LoadLocationPurchases(locationName);

            var upgradables = FindAllUpgradables();
            for (int i = upgradables.Count - 1; i >= 0; --i)
            {
                var upgradable = upgradables[i];
                string identifier = upgradable.GetIdentifier();

                // Levels already held in memory are applied again, but only when the object is
                // active in the hierarchy.
                if (upgradable.CurrentUpgradeLevel > 0 && upgradable.GetGameObject().activeInHierarchy)
                {
                    for (int appliedLevel = 0; appliedLevel < upgradable.CurrentUpgradeLevel; ++appliedLevel)
                        upgradable.ApplyUpgradeLevel(appliedLevel);
                }

                // A saved entry with the same identifier applies the levels from the current one
                // up to the saved one. A current level of 1 and a saved level of 3 apply 0 again,
                // then apply 1 and 2, and end at 3. A saved level lower than the current one
                // applies nothing but still lowers the counter to it.
                for (int p = purchases.Count - 1; p >= 0; --p)
                {
                    //loaded data has this upgradable bought!
                    if (identifier == purchases[p].upgradable_Identifier)
                    {
                        for (int appliedLevel = upgradable.CurrentUpgradeLevel > 0 ? upgradable.CurrentUpgradeLevel : 0;
                            appliedLevel < purchases[p].upgradable_CurrentUpgradeLevel;
                            ++appliedLevel)
                        {
                            upgradable.ApplyUpgradeLevel(appliedLevel);
                        }

                        upgradable.CurrentUpgradeLevel = purchases[p].upgradable_CurrentUpgradeLevel;
                        // Stops at the first match met while scanning backwards.
                        break;
                    }
                }

                // Visibility after loading depends only on IsAvailableForGameplay.
                upgradable.DisplayUpgradable(upgradable.IsAvailableForGameplay());
            }
        }

        /// <summary>
        /// One upgradable's identifier and level, serialized as both joined by ';', for example
        /// "X;2".
        /// </summary>
        protected struct Purchase
        {
            public string upgradable_Identifier;
            public int upgradable_CurrentUpgradeLevel;

            public const char upgradableSeparator = ';';
            public const char PurchaseSeparator = ',';

            public Purchase(IUpgradable upgradable)
            {
                upgradable_Identifier = upgradable.GetIdentifier();
                upgradable_CurrentUpgradeLevel = upgradable.CurrentUpgradeLevel;
            }

            public Purchase(string serializedPurchase)
            {
                // Expects the Serialize layout: the identifier before the first ';' and an integer
                // right after it.
                string[] purchaseVars = serializedPurchase.Split(upgradableSeparator);
                upgradable_Identifier = purchaseVars[0];
                upgradable_CurrentUpgradeLevel = int.Parse(purchaseVars[1]);
            }

            public string Serialize()
            {
                return upgradable_Identifier + upgradableSeparator + upgradable_CurrentUpgradeLevel;
            }
        }

        protected static void SaveLocationPurchases(string locationName, List<Purchase> purchases)
        {
            string purchaseSeparator = Purchase.PurchaseSeparator.ToString();
            StringBuilder purchaseListString = new StringBuilder();

            // Entries are written in reverse list order with commas between them and none
            // trailing. A at level 2 first and B at level 0 second save as "B;0,A;2", and an empty
            // list saves an empty string.
            for (int i = purchases.Count - 1; i >= 0; --i)
            {
                purchaseListString.Append(purchases[i].Serialize());
                purchaseListString.Append(i == 0 ? "" : purchaseSeparator);
            }

            PlayerData.SaveString(locationName + "_Purchases", purchaseListString.ToString());
        }

        protected static List<Purchase> LoadLocationPurchases(string locationName)
        {
            List<Purchase> purchases = new List<Purchase>();
            string purchasesString = PlayerData.LoadString(locationName + "_Purchases", "");

            // Missing or empty data yields an empty list, which leaves every upgradable at its
            // in-memory level in LoadAndApplyLocationPurchases.
            if (string.IsNullOrEmpty(purchasesString)) return purchases;

            string[] purchaseStrings = purchasesString.Split(Purchase.PurchaseSeparator);
            for (int i = 0; i < purchaseStrings.Length; ++i)
            {
                purchases.Add(new Purchase(purchaseStrings[i]));
            }

            return purchases;
        }

        #region Cheats

        [CheatFunction(CheatCategory.Data, true)]
        public static void ShopBuyEverything()
        {
            if (Instance)
            {
                // Iterating backwards matters because a button is removed from shopButtons once
                // its upgradable is fully upgraded, which shifts only entries after index i.
                for (int i = Instance.shopButtons.Count - 1; i >= 0; --i)
                {
                    var upgradable = Instance.shopButtons[i].upgradable;

                    while (!upgradable.FullyUpgraded())
                    {
                        // Grants the next level's price in coins right before each purchase, so
                        // every buy passes the affordability check.
                        Currency.Earn(Currency.eCurrency.coin, upgradable.AvailableUpgrades[upgradable.CurrentUpgradeLevel].price);
                        Instance.BuyUpgradeFromShopButton(Instance.shopButtons[i]);
                    }
                }
            }
        }

        [CheatFunction(CheatCategory.Data, true)]
        public static void ShopReset()
        {
            if (Instance)
            {
                // Adds up the prices of every bought level as a refund before resetting, so two
                // levels priced 100 and 250 refund 350. The saved purchases for the current
                // location are then cleared and the shop is rebuilt from scratch.
                var allUpgradables = FindAllUpgradables();

                int upgradeValue = 0;
                foreach (IUpgradable upgradable in allUpgradables)
                {
                    if (upgradable.CurrentUpgradeLevel > 0)
                    {
                        for (int level = 0; level < upgradable.CurrentUpgradeLevel; ++level)
                            upgradeValue += upgradable.AvailableUpgrades[level].price;
                        upgradable.ResetUpgrade();
                    }
                }

                Instance.DestroyAllShopButtons();
                Currency.Earn(Currency.eCurrency.coin, upgradeValue);
                PlayerData.SaveString(Singleton<LevelScheduler>.Instance.CurrentLevel.location.name + "_Purchases", "");
                Instance.FindPurchasableUpgradables();
                Instance.GenerateShopUI();
            }
        }

        #endregion


        /// <summary>
        /// Static function that instantiates the shop and starts it.
        /// </summary>
        public static void StartShop()
        {
            // The active scene is remembered so it can be restored after the shop is created in
            // MainFrame; Instantiate places new objects in the active scene.
            Scene levelScene = SceneManager.GetActiveScene();
            // An existing shop is removed immediately, so its listeners are gone before the new
            // shop's OnEnable subscribes.
            if (Instance) DestroyImmediate(Instance.gameObject);
            SceneManager.SetActiveScene(SceneManager.GetSceneByName("MainFrame"));
            Instance = Instantiate(ScriptableObjectSingleton<GameParameters>.Instance.shopPrefab).GetComponent<Shop>();
            SceneManager.SetActiveScene(levelScene);
            Instance.name = "Shop";
            // The new instance subscribed to openShop in OnEnable during Instantiate, so this
            // reaches its InitShop.
            GameEventSystem.Events.openShop.Invoke();
        }
    }
}
