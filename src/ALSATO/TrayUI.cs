/*
 * Draws the player's inventory as a vertical tray of item slots and animates products flying into
 * it. OnEnable sets the static Instance and subscribes to game events. inventoryCreated triggers
 * InitWithInventory, which places one background per visible slot and then, at the end of the
 * frame, builds one TrayItemUI per capacity slot. trayItems keeps the visible items first and the
 * rest after them, and a deletion moves an item to the end and shifts the others down. A
 * full-inventory event plays a blink trigger and a sound.
 */
using DG.Tweening;
using ELRENOR;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ALSATO
{
    public class TrayUI : ELRENORMono
    {
        /// <summary>
        /// Set in every OnEnable and not cleared in OnDisable, so it refers to the most recently
        /// enabled tray.
        /// </summary>
        public static TrayUI Instance;

        [SerializeField] private ProductToInventory productToInventoryPrefab;
        [SerializeField] private TrayItemUI trayItemPrefab;

        [SerializeField] private GameObject trayItemBGPrefab;
        public RectTransform trayItemBGParent;

        private Canvas GUICanvas;

        private List<TrayItemUI> trayItems = new List<TrayItemUI>();

        [Range(0, 1)]
        public float defaultItemPreviewAlpha = .5f;

        /// <summary>
        /// Slot spacing in local units. It starts at 138 and is remeasured from the first two items
        /// in CreateItemsContainer, so layout done before that uses 138.
        /// </summary>
        public static float trayItemUIactualHeight = 138;
        public static Vector2 firstSlotLocalPosition;

        [Space]
        [SerializeField] private bool displayLevelNumber = true;
        [ConditionalHide("displayLevelNumber", true)]
        [SerializeField] private GameObject storyLevelCalendar;
        [ConditionalHide("displayLevelNumber", true)]
        [SerializeField] private GameObject challengeLevelCalendar;
        [SerializeField] private TextMeshProUGUI dayText;
        [SerializeField] private TextMeshProUGUI challengeNumberText;

        [HideInInspector] public Animator myAnimator;

        public override IEnumerator Init()
        {
            yield return base.Init();
            yield return new WaitForEndOfFrame();
        }

        // Called when enabled
        private void OnEnable()
        {
            Instance = this;
            using (GameEventSystem.Context(this))
            {
                EventHolder gameEvents = GameEventSystem.Events;
                gameEvents.lootToInventory.AddListener(OnLootToInventory);
                gameEvents.productRemovedFromInventoryWithAnimation.AddListener(OnProductDeletedWithAnimation);
                gameEvents.productRemovedFromInventory.AddListener(OnProductDeleted);
                gameEvents.inventoryFull.AddListener(OnInventoryIsFull);
                gameEvents.levelReady.AddListener(OnLevelReady);
                gameEvents.inventoryCreated.AddListener(InitWithInventory);
            }
            // The canvas is found by the MainCanvas tag; flying products are reparented under it
            // in AnimateProductToTray.
            GUICanvas = GameObject.FindGameObjectWithTag("MainCanvas").GetComponent<Canvas>();
            myAnimator = GetComponent<Animator>();
        }

        private void OnLevelReady(Level level)
        {
            var customerLevel = level as CustomerLevel;

            // The tray stays active only for customer levels without hideTray. Disabling it runs
            // OnDisable, which unsubscribes every event, so it hears nothing more until it is
            // enabled again.
            gameObject.SetActive(customerLevel && !customerLevel.hideTray);

            if (displayLevelNumber && customerLevel)
            {
                bool isChallenge = customerLevel.IsChallenge;

                if (challengeNumberText || dayText)
                {
                    // Two-digit format: level 7 shows as "07", and 123 stays "123".
                    string levelNumberText = level.levelNumber.ToString("00");
                    // A challenge level falls back to dayText when challengeNumberText is not
                    // assigned.
                    if (challengeNumberText && level.IsChallenge)
                    {
                        challengeNumberText.text = levelNumberText;
                    }
                    else if (dayText)
                    {
                        dayText.text = levelNumberText;
                    }
                }

                // When both calendars are assigned, exactly one of them is shown.
                if (challengeLevelCalendar)
                {
                    challengeLevelCalendar.SetActive(isChallenge);
                }
                if (storyLevelCalendar)
                {
                    storyLevelCalendar.SetActive(!isChallenge);
                }
            }
        }

        // Called when disabled
        private void OnDisable()
        {
            GameEventSystem.UnregisterFromAllEvents(this);
        }

        //Display UI version of the player inventory
        public void InitWithInventory(Inventory inventory)
        {
            if (inventory == null)
            {
                Debug.LogError("Trying to initialize TrayUI with null Inventory.");
                return;
            }

            trayItems.Clear();

            // Half the gap between the prefab's rect height and the slot spacing: a 158-high
            // prefab with spacing 138 gives an offset of 10, which is subtracted from every
            // background position.
            Vector3 centerOffset = Vector3.up * (trayItemPrefab.GetComponent<RectTransform>().rect.height - trayItemUIactualHeight) / 2;

            // One slot above the top background: with 5 slots, spacing 138 and offset 10,
            // backgrounds end at 542 and this is 5*138-10 = 680.
            TrayItemUI.defaultHeightPos = inventory.GetSize() * trayItemUIactualHeight - centerOffset.y;

            for (int i = 0; i < inventory.GetSize(); i++)
            {
                GameObject go = Instantiate(trayItemBGPrefab, trayItemBGParent);
                // Backgrounds stack upward, so background i sits at i*138 minus the offset and i =
                // 0 is the lowest.
                go.transform.localPosition = Vector3.up * (i * trayItemUIactualHeight) - centerOffset;
            }

            StartCoroutine(CreateItemsContainer(inventory));
        }

        private IEnumerator CreateItemsContainer(Inventory inventory)
        {
            // Deferred to the end of the frame, so the backgrounds created in InitWithInventory
            // are read only after that frame's updates have run.
            yield return new WaitForEndOfFrame();

            // The container copies the background parent's anchors and anchored position, so local
            // positions copied from backgrounds line up on screen.
            GameObject goItemsContainer = new GameObject();
            RectTransform rt = goItemsContainer.AddComponent<RectTransform>();
            goItemsContainer.transform.SetParent(trayItemBGParent.parent, false);
            goItemsContainer.name = "itemsContainer";
            rt.anchoredPosition = trayItemBGParent.anchoredPosition;
            rt.anchorMax = trayItemBGParent.anchorMax;
            rt.anchorMin = trayItemBGParent.anchorMin;

            //initialize all
            for (int i = 0; i < inventory.GetCapacity(); i++)
            {
                TrayItemUI trayItem = Instantiate(trayItemPrefab, goItemsContainer.transform);
                trayItem.InitTrayItem(inventory.GetSlotAt(i));
                trayItems.Add(trayItem);
            }


            int indexOfBottomChild = trayItemBGParent.childCount;
            for (int i = 0; i < inventory.GetSize(); i++)
            {
                trayItems[i].SetIsInVisibleTray();

                // Children are read from the end: item 0 takes the last child and item 1 the one
                // before it. If the parent holds only the backgrounds just created, item 0 gets
                // the one created last.
                Transform child = trayItemBGParent.GetChild(indexOfBottomChild - (i + 1));
                if (child)
                {
                    trayItems[i].transformCached.localPosition = child.localPosition;
                }

            }

            firstSlotLocalPosition = trayItems[0].transformCached.localPosition;

            // Spacing becomes item 1's y minus item 0's y, so it follows the order the children
            // gave them; capacity must be at least 2 for trayItems[1] to exist.
            trayItemUIactualHeight = trayItems[1].transformCached.localPosition.y - trayItems[0].transformCached.localPosition.y;


            // Items beyond the visible size get no background position and are sent to the top of
            // the tray.
            for (int i = inventory.GetSize(); i < inventory.GetCapacity(); i++)
            {
                trayItems[i].MoveToTopOfTray();
            }
        }

        void OnProductDeletedWithAnimation(Inventory.Slot slot)
        {
            DeleteProduct(slot, true);
        }

        void OnProductDeleted(Inventory.Slot slot)
        {
            DeleteProduct(slot, false);
        }

        /// <summary>
        /// Moves the matching item to the end, marks the first GetSize() entries visible, then
        /// calls MoveDown from the removed index on. With size 4 and items A B C D E F, deleting B
        /// gives A C D E F B: A, C, D and E are visible, and C through B move down. If nothing
        /// matches, the index stays 0 and every item moves down.
        /// </summary>
        void DeleteProduct(Inventory.Slot slot, bool withAnimation)
        {
            ////0 position is at the bottom, the "top" of the inventory is the list of trayItems, with capacity()- size() items

            int targetedTrayItemIndex = 0;
            //find the slot corresponding in our list
            for (int i = 0; i < trayItems.Count; i++)
            {
                if (trayItems[i].GetSlot() == slot)
                {
                    TrayItemUI tmpTrayItem = trayItems[i];
                    trayItems.RemoveAt(i); //push it at the back
                    trayItems.Add(tmpTrayItem);
                    tmpTrayItem.SetIsNotInVisibleTray();

                    targetedTrayItemIndex = i;
                    break;
                }
            }

            // The visible count is read from Hero.Instance's inventory, not from the deleted slot.
            for (int i = 0; i < Hero.Instance.Inventory.GetSize(); i++)
            {
                trayItems[i].SetIsInVisibleTray();
            }






            //push everyone else down
            MoveTrayItemsDown(targetedTrayItemIndex, withAnimation);
        }

        private void MoveTrayItemsDown(int fromIndex, bool withAnimation)
        {
            for (int i = fromIndex; i < trayItems.Count; i++)
            {
                trayItems[i].MoveDown(withAnimation);
            }
        }

        /// <summary>
        /// Flies the product from its loot button to the item showing the target slot; if no item
        /// holds that slot, AnimateProductToTray returns without spawning anything.
        /// </summary>
        void OnLootToInventory(LootAndInventorySlot lootAndInventory)
        {
            //we need to animate the "fly" of the item to the tray.
            Product product = lootAndInventory.loot.product;

            AnimateProductToTray(product, lootAndInventory.loot.parentButton.transformCached.position, GetTrayItemUIFromSlot(lootAndInventory.slot));
        }

        TrayItemUI GetTrayItemUIFromSlot(Inventory.Slot slot)
        {
            for (int i = 0; i < trayItems.Count; i++)
            {
                if (trayItems[i].GetSlot() == slot)
                    return trayItems[i];
            }

            return null;
        }



        /// <summary>
        /// After any deletion this is the item just removed; on an empty list, before
        /// CreateItemsContainer runs, the index -1 throws.
        /// </summary>
        public TrayItemUI GetLastTrayItem()
        {
            return trayItems[trayItems.Count - 1];
        }





        void OnInventoryIsFull(Product product)
        {
            ErrorBlink();
        }

        void ErrorBlink()
        {
            // The trigger name must match a parameter in this object's Animator.
            myAnimator.SetTrigger("InventoryFull");

            SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<SoundParameters>.Instance.trayFullSFX, ScriptableObjectSingleton<SoundParameters>.Instance.trayAMG);
        }

        void AnimateProductToTray(Product aProduct, Vector3 worldPosition, TrayItemUI trayItem)
        {
            if (!trayItem) return;

            ProductToInventory productToInventory = Instantiate(productToInventoryPrefab);
            // Viewport coordinates run 0..1 for points on screen. They are scaled to pixels for
            // constant pixel size, or to the reference resolution for scale-with-screen-size;
            // other modes keep them at 0..1. For example, (0.5, 0.25) with reference 1080x1920
            // gives (540, 480).
            Vector2 viewportPoint = PlaneProj.GetMainCamera().WorldToViewportPoint(worldPosition);
            CanvasScaler scaler = PopupManager.FindMainCanvas().GetComponent<CanvasScaler>();
            switch (scaler.uiScaleMode)
            {
                case CanvasScaler.ScaleMode.ConstantPixelSize:
                    viewportPoint.x *= Screen.width;
                    viewportPoint.y *= Screen.height;
                    break;
                case CanvasScaler.ScaleMode.ScaleWithScreenSize:
                    viewportPoint.x *= scaler.referenceResolution.x;
                    viewportPoint.y *= scaler.referenceResolution.y;
                    break;
                default:
                    break;
            }
            productToInventory.transform.position = viewportPoint;

            // The position is set before reparenting, and worldPositionStays true keeps it through
            // the move under GUICanvas.
            productToInventory.transform.SetParent(GUICanvas.transform, true);

            productToInventory.InitWithSprite(aProduct.sprite, trayItem);

            SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<SoundParameters>.Instance.flyingProductSFX, ScriptableObjectSingleton<SoundParameters>.Instance.trayAMG);
        }



    }
}
