/*
 * A product button that receives an item sent from another button, cooks it over time and then
 * offers the result, either a loot or a restock. When cookingItemReady fires, OnCookingItemReady
 * finds the CookingProcess matching the item and animates a temporary sprite from the source
 * button to this one. StartSelfCooking then runs the SelfCooking coroutine, which waits
 * selfCookingDuration and calls FinishSelfCooking to show the button. With decays set, the ready
 * state lasts readyDuration and a decay phase of decayDuration then resets the button. A click on
 * a ready button stops those timers, and OnWorkFinished executes the result and consumes quantity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ELRENOR;
using UnityEngine;
using ELRENOR.Core;

namespace ALSATO {
    public class SelfCookingItemButton : ItemButtonWithResult {

        /// <summary>
        /// Chooses which array, loot or restock, GetCookingProcess searches and what OnClicked and
        /// result do.
        /// </summary>
        public enum eCookingResult {
            restock,
            loot
        }
        [HideInInspector]
        public eCookingResult resultType = eCookingResult.loot;

        /// <summary>
        /// Pairs the incoming cookingItem with an optional sprite for the transition; subclasses
        /// wrap the ServiceResult given once cooking ends.
        /// </summary>
        [Serializable]
        public abstract class CookingProcess {
            public CookingItem cookingItem;
            public Sprite overrideTransitionSprite;

            public abstract void SetLootOrigin(LootObject.eLootOrigin origin);
            public abstract void SetParentButton(ItemButton parentButton);
            public abstract ServiceResult GetResult();
        }

        [Serializable]
        public class CookingToLoot : CookingProcess
        {
            public LootObject loot;

            public override void SetLootOrigin(LootObject.eLootOrigin origin)
            {
                loot.origin = origin;
            }

            public override void SetParentButton(ItemButton parentButton)
            {
                loot.parentButton = parentButton;
            }

            public override ServiceResult GetResult()
            {
                return loot;
            }
        }

        [Serializable]
        public class CookingToRestock : CookingProcess
        {
            public Restock restock;

            /// <summary>
            /// A restock has no loot origin to record, so this is left empty.
            /// </summary>
            public override void SetLootOrigin(LootObject.eLootOrigin origin)
            {
            }

            public override void SetParentButton(ItemButton parentButton)
            {
                restock.parentButton = parentButton;
            }

            public override ServiceResult GetResult()
            {
                return restock;
            }
        }
        
        #region Public Attributes
    
        /// <summary>
        /// Entries are matched by cookingItem.product, and an entry's position in its array is sent
        /// to the Animator as the integer "index".
        /// </summary>
        public CookingToLoot[] cookingToLootItems;
        [HideInInspector]
        public    CookingToRestock[] cookingToRestockItems;

        
        /// <summary>
        /// The transition flight lasts transitionDuration milliseconds and is raised by
        /// transitionUpFactor on the way.
        /// </summary>
        [Space(6)]
        [Tooltip("Time it takes for the item to transit between the Cooker and this Button (in milliseconds).")]
        public int transitionDuration = 200;
        [Tooltip("How much the object should move up when transitioning to its final position")]
        public float transitionUpFactor = 1f;

        [Tooltip("Wether the product decays or not if the player doesn't stop the timer in time")]
        public bool decays;
        
        [Tooltip("Time it takes for the item to self cook when arrived at this Button (in milliseconds).")]
        public int selfCookingDuration = 1500;
        
        /// <summary>
        /// Read only when decays is set: the item stays ready for readyDuration ms, then decays for
        /// decayDuration ms before the button resets.
        /// </summary>
        [ConditionalHide("decays", true)]
        public int readyDuration = 3000;
        [ConditionalHide("decays", true)]
        public int decayDuration = 1500;

        [Tooltip("Position of the decay clock.")]
        [AnchorRef("ConditionnalHideClockPoint", iconNameFunction = "clockIcon", maxCount = 1)]
        public AnchorReference clockPoint;

        [SerializeField]
        bool alwaysVisible;

        private bool brokenByChallenge;
        
        
        #endregion
        #region SFX

        [Header("SFX")]
        [SerializeField]
        SFX onCookingSFX;
        [SerializeField]
        SFX onReadySFX;
        [SerializeField]
        SFX onDecaySFX;

        #endregion

        #region Public Properties

        /// <summary>
        /// Non-null only in loot mode while a loot process is held; in restock mode, or when idle,
        /// it is null.
        /// </summary>
        public override ServiceResult result
        {
            get 
            {
                if (resultType == eCookingResult.loot && currentCookingProcess is CookingToLoot)
                {
                    return ((CookingToLoot) currentCookingProcess).loot;
                }
                return null;
            }
        }

        public SpriteRenderer SpriteRenderer
        {
            get
            {
                if (_spriteRenderer == null)
                {
                        _spriteRenderer = GetComponent<SpriteRenderer>();
                }
                return _spriteRenderer;
            }
        }

        public virtual bool ResultIsLoot() 
        { 
            return resultType == eCookingResult.loot; 
        }
        
        public virtual bool ResultIsRestock() 
        { 
            return resultType == eCookingResult.restock; 
        }
        
        /// <summary>
        /// Referenced by name from the AnchorRef attribute on clockPoint, so the clock anchor only
        /// applies when decays is set.
        /// </summary>
        public virtual bool ConditionnalHideClockPoint() { return decays; }
        public virtual string clockIcon() { return "clockIcon"; }
        
        #endregion
        #region Public Members

        /// <summary>
        /// Level time at which the current cooking began, set by StartSelfCooking.
        /// </summary>
        [HideInInspector]
        public int selfCookingStartTimeInLevel;

        #endregion
        #region Protected Members

            protected Animator myAnimator;

            /// <summary>
            /// Together with currentCookingProcess these flags form the button's state: idle (all
            /// false, no process), cooking, ready or decayed.
            /// </summary>
            protected bool isCooking;
            protected bool isDecayed;
            protected bool isReady;
        #endregion
        #region Private Members
        /// <summary>
        /// Restored on every reset; StartSelfCooking overwrites it with the sprite shown at that
        /// moment.
        /// </summary>
        private Sprite initialSprite;
        
        private SpriteRenderer _spriteRenderer;
        private CookingProcess currentCookingProcess = null;

        #endregion

        #region MonoBehaviour

        protected void Awake()
        {
            myAnimator = GetComponent<Animator>();
            initialSprite = SpriteRenderer.sprite;
        }
    
        #endregion
        #region MonoBehaviour Callbacks

        /// <summary>
        /// Clears all cooking state on each enable, so a button disabled mid-cooking starts again
        /// idle.
        /// </summary>
        protected override void OnEnable()
        {
            isCooking = false;
            isDecayed = false;
            isReady = false;
            currentCookingProcess = null;
            
            
            using (GameEventSystem.Context(this))
            {
                GameEventSystem.Events.cookingItemReady.AddListener(OnCookingItemReady);
            }

            // A button without stock, or with an initial quantity below 1, starts hidden and
            // without a hitbox until something is cooked.
            if (!hasStock || initialQuantity < 1)
            {
                ShowButton(false);    
            }
            
            base.OnEnable();
        }

        /// <summary>
        /// Removes the cookingItemReady listener added under Context(this) in OnEnable.
        /// </summary>
        protected override void OnDisable()
        {
            GameEventSystem.UnregisterFromAllEvents(this);
        }

        /// <summary>
        /// Ignored while cooking or decayed, before the item is ready, or with no quantity;
        /// base.OnClicked runs before the hero check.
        /// </summary>
        public override void OnClicked()
        {
            if (isCooking || isDecayed)
            {
                return;
            }

            if (!isReady)
            {
                return;
            }
            
            if (!IsAvailable())
            {
                return;
            }
            
            base.OnClicked();

            if (!CanHeroWorkOnButton(Hero.Instance))
            {
                return;
            }
            
            GameEventSystem.Events.selfCookingItemButtonPressed.Invoke(this);

            // In loot mode this casts currentCookingProcess to CookingToLoot and reserves an
            // inventory slot for the loot's product.
            if (resultType == eCookingResult.loot)
                Hero.Instance.Inventory.ReserveSlot(new Inventory.ProductReservation(((CookingToLoot)currentCookingProcess).loot.product));

            
            // Stops SelfCooking so the ready and decay timers cannot decay an item the hero has
            // taken.
            StopAllCoroutines();
            
            
            isReady = false;

        }
    
        #endregion
        #region OverrideMethods

        public override BaseParam[] CreateStateParams()
        {
            return new BaseParam[]
            {
                new StateParams.WorkStateParam<SelfCookingItemButton>(this)
                {
                    timedAnimation = workAnimation
                }
            };
        }

        /// <summary>
        /// Returns the first loot entry whose cookingItem.product matches; on a miss the restock
        /// array is searched only to decide whether to log an error, and null is returned either
        /// way.
        /// </summary>
        private CookingToLoot CookingToLootForItem(LootObject cookingItem)
        {
            CookingToLoot cookingToLoot = cookingToLootItems.FirstOrDefault(t => t.cookingItem.product == cookingItem.product);

            if (cookingToLoot == null)
            {
                var cookingToRestock = cookingToRestockItems.FirstOrDefault(t => t.cookingItem.product == cookingItem.product);
                
                if (cookingToRestock == null)
                    Debug.LogError("CookingToLoot was not found, be careful");
            }     

            return cookingToLoot;
        }

        private CookingToRestock CookinToRestockForItem(LootObject cookingItem)
        {
            return cookingToRestockItems.FirstOrDefault(aCookToRestock => aCookToRestock.cookingItem.product == cookingItem.product);
        }

        /// <summary>
        /// Fills process and its array index for the current resultType; when nothing matches,
        /// process stays null and OnCookingItemReady ignores the event.
        /// </summary>
        public void GetCookingProcess(LootObject cookingItem, ref CookingProcess process, ref int cookingProcessIndex)
        {
            if (resultType == eCookingResult.loot)
            {
                process = CookingToLootForItem(cookingItem);
                cookingProcessIndex = Array.IndexOf(cookingToLootItems, process);
            }
                       
            if (resultType == eCookingResult.restock)
            {
                process = CookinToRestockForItem(cookingItem);
                cookingProcessIndex = Array.IndexOf(cookingToRestockItems, process);
            }
        }
        
        /// <summary>
        /// Every instance listens to cookingItemReady, so only buttons with a process for that
        /// product react.
        /// </summary>
        protected void OnCookingItemReady(LootObject cookingItem)
        {
            CookingProcess process = null;
            int cookingProcessIndex = -1;
            GetCookingProcess(cookingItem, ref process, ref cookingProcessIndex);

            if (process == null)
                return;

            // An item arriving while the button is busy or broken by a challenge counts as a hero
            // mistake and fully resets the button instead of cooking.
            if (!CanCook())
            {
                //Hero has put item and broke self cooking
                GameEventSystem.Events.heroMistake.Invoke(this);
                currentCookingProcess = null;
                StopAllCoroutines();
                gameObject.GetComponent<SpriteRenderer>().sprite = initialSprite;
                myAnimator.SetTrigger("reset");
                ShowButton(false);
                isReady = isCooking = isDecayed = false;
            }
            else
            {
                currentCookingProcess = process;
                ShowButton(false);

                // A temporary object carrying the transition sprite; it is destroyed in the
                // completion callback before cooking starts.
                GameObject transitionItemObj = new GameObject("Cooking Item", typeof(SpriteRenderer));
                var sprite = (currentCookingProcess.overrideTransitionSprite == null) ? currentCookingProcess.cookingItem.product.sprite : currentCookingProcess.overrideTransitionSprite;
                transitionItemObj.GetComponent<SpriteRenderer>().sprite = sprite;
            
            
                // Index -1 is set during the flight; the real index is set when StartSelfCooking
                // runs.
                myAnimator.SetInteger("index", -1);

                AutoSingleton<MoveTransformWithCMR>.Instance.MoveTransform(transitionItemObj.transform,
                    cookingItem.parentButton.transform.position, transform.position,
                    transitionDuration, transitionUpFactor,
                    () => 
                        { 
                            Destroy(transitionItemObj); 
                            StartSelfCooking(cookingProcessIndex);
                        });

            }
        }

        protected void StartSelfCooking(int cookingProcessIndex)
        {
            // Records the level time before the cooking coroutine starts.
            selfCookingStartTimeInLevel = LevelScheduling.LevelScheduler.LevelTime;
            
            SFXSingletonPlayer.Instance.Play(onCookingSFX, audioMixerGroup);

            Debug.Log($"Setting animation index to {cookingProcessIndex}".InGreen());
            //Start the self cooking animation
            myAnimator.SetInteger("index", cookingProcessIndex);

          
            // Captures the current sprite as the one to restore when the button resets.
            initialSprite = SpriteRenderer.sprite;

            GameEventSystem.Events.selfCookingStarted.Invoke(this);

            isCooking = true;
            this.MaterialControlerShowObject();
            StartCoroutine(SelfCooking());
        
        }

        protected IEnumerator SelfCooking()
        {
            if (selfCookingDuration > 0)
            {
                //Keep Animating until cooking is over
                
                if (myAnimator)
                {
                    myAnimator.SetTrigger("cooking");
                    
                    float duration = 0f;
                    // Clip info may be empty on the frame the trigger is set, so up to 13 checks
                    // are made, with a frame yielded after each one that finds nothing.
                    int security = 12;
                    while (security-- >= 0)
                    {
                        AnimatorClipInfo[] clipInfo = myAnimator.GetCurrentAnimatorClipInfo(0);
                        if (clipInfo.Any())
                        {
                            duration = clipInfo[0].clip.length;
                            break;
                        }
                        yield return null;
                    }

                    if (duration > 0f)
                    {
                        // Clip length in ms over cooking time; a 2 s clip and 1500 ms give 2000 /
                        // 1500 ≈ 1.33, the rate at which the clip would fill exactly the cooking
                        // time.
                        float factor = duration * 1000 / selfCookingDuration;
                        myAnimator.SetFloat("cookingDuration", factor);
                    }
                }
                    
                yield return new WaitForDurationInLevel(selfCookingDuration);
            }
            // With selfCookingDuration at 0 or less, the item is ready at once.
            FinishSelfCooking();
        
            // Without decays the coroutine ends here and the button stays ready until clicked.
            if (decays)
            {
                //No more cooking
                isCooking = false;
                isReady = true;
            
                //Wait for ready duration
                yield return new WaitForDurationInLevel( readyDuration);
                isReady = false;
                isDecayed = true;

                myAnimator.SetTrigger("decay");
                SFXSingletonPlayer.Instance.Play(onDecaySFX, audioMixerGroup);

                //Wait for ready decay duration
                yield return new WaitForDurationInLevel( decayDuration);
            
                //Generate loot if desired
                if (currentCookingProcess is CookingToLoot &&  resultType == eCookingResult.loot)
                {
                    CookingToLoot process = currentCookingProcess as CookingToLoot;
                    process.loot.parentButton = this;
                    GameEventSystem.Events.decay.Invoke(process.loot);
                }
            
                //Reset button, we broke the item :(
                gameObject.GetComponent<SpriteRenderer>().sprite = initialSprite;
            
                myAnimator.SetTrigger("reset");
                ShowButton(false);
            
                currentCookingProcess = null;
                isReady = isCooking = isDecayed = false;
            }
        
        }

        /// <summary>
        /// A button without stock is given a quantity of 1 so that IsAvailable passes for the
        /// cooked item.
        /// </summary>
        protected void FinishSelfCooking()
        {
            if (!hasStock)
                CurrentQuantity = 1;
            
            ShowButton(true);
            
            isCooking = false;
            isReady = true;

            SFXSingletonPlayer.Instance.Play(onReadySFX, audioMixerGroup);
        }

        /// <summary>
        /// Work finished on other buttons is ignored; the result executes once and the process is
        /// cleared before quantity is consumed.
        /// </summary>
        protected override void OnWorkFinished(GameButton theItemButton)
        {
            if (theItemButton != this)
                return;
            
            if (IsAvailable())
            {
                if (currentCookingProcess.GetResult() != null)
                {
                    currentCookingProcess.SetParentButton(this);
                    currentCookingProcess.SetLootOrigin(LootObject.eLootOrigin.productButton);

                    currentCookingProcess.GetResult().Execute();
                    currentCookingProcess = null;
                }
                
                myAnimator.SetTrigger("reset");
                myAnimator.SetInteger("index", -1);

                ConsumeItem();
            }
        }

        public override bool IsAvailable()
        {
            return CurrentQuantity > 0;
        }

        /// <summary>
        /// A stocked button loses one unit, while a button without stock drops straight to 0; once
        /// empty it restores its sprite, plays "took" and hides.
        /// </summary>
        public override void ConsumeItem()
        {
            if (hasStock)
            {
                CurrentQuantity -= 1;
            }
            else
            {
                CurrentQuantity = 0;
            }
                
            if (!IsAvailable())
            {
                gameObject.GetComponent<SpriteRenderer>().sprite = initialSprite;
                myAnimator.SetTrigger("took");
                ShowButton(false);
            }
        }

        /// <summary>
        /// The hitbox always follows show, but visibility changes only when alwaysVisible is off.
        /// </summary>
        protected void ShowButton(bool show)
        {
            EnableHitbox(show);

            //Always visible could be always valid
            if(!alwaysVisible)
                this.MaterialControlerSetObjectVisibility(show);
        }

        #endregion
    
        #region Public Methods
        /// <summary>
        /// Cooking may start only when not broken by a challenge, in no busy state and with no
        /// process held.
        /// </summary>
        public bool CanCook()
        {
            if (brokenByChallenge)
                return false;

            if (isCooking || isDecayed || isReady)
                return false;
            
            return currentCookingProcess == null;
        }

        /// <summary>
        /// With no process held, any available button accepts the hero; otherwise the result's
        /// CanExecute decides.
        /// </summary>
        public override bool CanHeroWorkOnButton(Hero hero)
        {
            if (!IsAvailable()) 
                return false;  
            return currentCookingProcess == null || currentCookingProcess.GetResult().CanExecute();
        }

        /// <summary>
        /// Matches on the loot's output product, unlike the lookups that match the incoming
        /// cookingItem.product.
        /// </summary>
        public bool CanLoot(Product product)
        {
            if (!product)
                return false;

            var cookingToLoot = GetCookingToLoot(product);

            if (cookingToLoot != null)
                return true;

            
            return false;
        }
    
        #endregion
        #region Protected Methods

        /// <summary>
        /// Searches from the last entry to the first, so when two entries share a product the later
        /// one is returned.
        /// </summary>
        protected CookingToLoot GetCookingToLoot(Product product)
        {
            if (!product)
                return null;
            
            int indexOfSelfCookingItem = cookingToLootItems.Length;
            while (--indexOfSelfCookingItem >= 0)
                if (cookingToLootItems[indexOfSelfCookingItem].loot.product == product)
                {
                    return cookingToLootItems[indexOfSelfCookingItem];
                }

            return null;
        }

        #endregion

        /// <summary>
        /// Set by challenge logic; while true, CanCook refuses every arriving item.
        /// </summary>
        public void ChallengeBreak(bool value)
        {
            brokenByChallenge = value;
        }

        public void ChangeSpriteToCookingItem()
        {
            materialControler.GetSpriteRenderer().sprite = currentCookingProcess.cookingItem.product.sprite;
        }
        
        /// <summary>
        /// Looks up the loot entry for the current incoming item and shows its output product's
        /// sprite.
        /// </summary>
        public void ChangeSpriteToCookedItem()
        {
            materialControler.GetSpriteRenderer().sprite = CookingToLootForItem(currentCookingProcess.cookingItem).loot.product.sprite;
        }
    }
}
