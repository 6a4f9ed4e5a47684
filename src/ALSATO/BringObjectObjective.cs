/*
 * Asks the hero for a sequence of products one at a time through a service balloon, and counts
 * each delivery toward the objective. Requests come from the appearance schedule in appearances
 * when it has entries, and otherwise start after startDelay. A click while a request is open
 * raises objectiveClicked. The worker then runs Work, which checks the hero's inventory, consumes
 * the product, advances progressCount and may launch a tell story. In the delay-driven mode the
 * next request is issued after the tellStoryFinished event of the story launched, if any.
 */
using System;
using System.Collections;
using ALSATO.StateParams;
using ELRENOR;
using UnityEngine;
using UnityEngine.Serialization;

namespace ALSATO
{
    public class BringObjectObjective : BaseObjective
    {
        /// <summary>
        /// One requested delivery: the service shown in the balloon, the product that must be in
        /// the hero's inventory, and a flag that skips the tell story after this delivery.
        /// </summary>
        [Serializable]
        public struct ProductToBring
        {
            public Service service;
            public Product product;
            public bool hasNoTellStory;
        }

        public ProductToBring[] products;
        public MultipleAppearanceParameters appearances;
        /// <summary>
        /// Index of the product currently requested, which also equals the number of completed
        /// deliveries.
        /// </summary>
        private int progressCount;
        
        /// <summary>
        /// True only between AskForObject and a successful delivery; OnClicked ignores clicks while
        /// it is false.
        /// </summary>
        private bool isAskingObject = false;
        private ServiceBalloon objectiveBalloon;

        [AnchorRef(iconName = "balloon")] [SerializeField]
        public AnchorReference balloonPoint;
        
        [SerializeField] private int startDelay;
        
        public override void StartObjective(Level level)
        {
            Initialize();
        }

        public override int MaxCount
        {
            get
            {
                // With no products the count is 1, not 0.
                if (products.Length == 0)
                {
                    return 1;
                }
                return products.Length;
            }
        }
        
        [SerializeField] private ALSATO.TellStoryObjective tellStory;

        
        protected override void Initialize()
        {
            base.Initialize();
            progressCount = 0;
            // With scheduled appearances each show event opens a request; otherwise the first
            // request follows startDelay and later ones are chained from WaitForEndOfTellStory.
            if (appearances.Count > 0)
            {
                appearances.show += AskForObject;
                StartCoroutine(appearances.Tick());
            }
            else
            {
                StartCoroutine(DelayedStart(startDelay));   
            }
        }
        
        void AskForObject()
        {
            isAskingObject = true;
            // The balloon shows the sprite of the product being asked for, picked by
            // progressCount.
            overrideBalloonSprite = products[progressCount].product.sprite;
            objectiveBalloon = ELRENOR.Singleton<BalloonManager>.Instance.CreateServiceBalloon(balloonPoint[0].WorldPosition, products[progressCount].service, 1);
            objectiveBalloon.pointable.enabled = false; //prevent clicking on serviceBalloon
            objectiveBalloon.quickServiceFiller.enabled = false; //Prevent To Show to quickServiceIndicator
        }
        
        public override void OnClicked()
        {
            if (isAskingObject)
            {

                GameEventSystem.Events.objectiveClicked.Invoke(this);
                OnClickedSFX();
            }
        }
        
        private IEnumerator DelayedStart(int appearancesDelay)
        {
            if (appearancesDelay > 0)
            {
                yield return new WaitForDurationInLevel(appearancesDelay);
            }
            
            AskForObject();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            using (GameEventSystem.Context(this))
            {
                var e = GameEventSystem.Events;
                e.startOfShift.AddListener(StartObjective);
                e.objectiveClicked.AddListener(OnObjectiveClicked);
            } 
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            GameEventSystem.UnregisterFromAllEvents(this);
        }

        private void OnObjectiveClicked(BaseObjective arg0)
        {}


        public override BaseParam[] CreateStateParams()
        {
            return new[] {new WorkOnObjectiveStateParam(this)};
        }

        public override IEnumerator Work(CharacterBehaviour worker)
        {
            // A missing product leaves progressCount and the open balloon untouched, so the hero
            // can fetch it and try again.
            if (!Hero.Instance.Inventory.Contains(products[progressCount].product))
            {
                objectiveBalloon.DisplayMistake();
                GameEventSystem.Events.heroMistake.Invoke(null);
                yield break;
            }
            
            isAskingObject = false;
            if (objectiveBalloon)
                objectiveBalloon.Close();

            GameEventSystem.Events.inventoryProductConsumed.Invoke(products[progressCount].product);
            // Advanced before the one-frame yield, so from here progressCount - 1 refers to the
            // product just delivered.
            progressCount++;
            
            yield return null;
            
            if (tellStory && !products[progressCount - 1].hasNoTellStory)
            {
                // The first delivery with a story enables the tell-story object and starts it in
                // multiple-story mode; later deliveries reuse the active object and only ask and
                // launch again.
                if (!tellStory.gameObject.activeSelf)
                {
                    tellStory.gameObject.SetActive(true);
                    tellStory.multipleStories = true;
                    tellStory.StartObjective(null);
                }
                else
                {
                    tellStory.AskToTellStory();
                    tellStory.LaunchTellStory();
                }
            }

            // Fraction delivered, e.g. the second of four products gives 2 / 4 = 0.5.
            SetProgress((float)progressCount / products.Length);

            if (progressCount >= products.Length)
            {
                End(true);
            }

            StartCoroutine(WaitForEndOfTellStory());
        }
        
        private IEnumerator WaitForEndOfTellStory()
        {
            if (tellStory && !products[progressCount - 1].hasNoTellStory)
                yield return new WaitForEvent(GameEventSystem.Events.tellStoryFinished, this);
          
            if (appearances.Count <= 0 && !IsFinished)
            {
                StartCoroutine(DelayedStart(startDelay));      
            }
        }
    }
}
