/*
 * Handles a customer at a station who is asking for a service. begin works on a copy of the
 * ordered Service, shows its balloon, subscribes to workStarting, workFinished and
 * cancelAskForService under this state, and starts the mood countdown. When the hero starts work
 * here, OnHeroStartsWorking checks the inventory, adds to the combo, may launch a game, grants
 * quick-service mood and freezes the mood. When the work ends, OnHeroFinishedWorking consumes the
 * product and starts CustomerWorks, which walks the station points, plays the work animation,
 * raises the mood and validates the order. end removes every listener this state added.
 */
using ELRENOR;
using ELRENOR.Core;
using System.Collections;
using ALSATO.StateParams;
using UnityEngine;

namespace ALSATO.States
{
    public class AskForServiceState : CharacterState
    {
        protected AskForServiceParam myParams;
        protected Service serviceAsked;
        protected Customer _customer;
        protected StartGameWithClient aGame;
        private bool heroStartedWork;

        public override void begin()
        {
            base.begin();

            heroStartedWork = false;
            myParams = baseParam as AskForServiceParam;
            _customer = _context as Customer;
            aGame = null;
            var parameters = _context.currentStation.parameters;
            
            // Instantiate makes a per-customer copy of the service asset, and that copy is used
            // for the rest of the state.
            serviceAsked = Instantiate(myParams.order.service);
            _customer.CreateServiceBalloon(serviceAsked);

            // Listeners added inside this block carry this state as their context, which is what
            // end's UnregisterFromAllEvents(this) removes.
            using (GameEventSystem.Context(this))
            {
                EventHolder events = GameEventSystem.Events;
                // Validate customer order when hero starts to work
                events.workStarting.AddListener(OnHeroStartsWorking);
                // Validate customer order when the work is finished (mostly for station with animations)
                events.workFinished.AddListener(OnHeroFinishedWorking);
                events.cancelAskForService.AddListener(OnCancel);
            }
            
            _customer.mood.SetStateToBeforeMoodDropping(parameters.beforeCustomerMoodDroppingDuration, parameters.customerMoodDroppingDuration);
            
            GameEventSystem.Events.customerAskService.Invoke(_customer);
            GameEventSystem.Events.onServiceAsked.Invoke(serviceAsked);

        }

        private void OnCancel(Customer customer)
        {
            // The cancel event reaches every asking state, so only the named customer validates
            // its order.
            if (customer != _customer)
                return;
            _customer.ValidateCurrentOrder();
        }

        public override void end()
        {
            base.end();
            
            GameEventSystem.UnregisterFromAllEvents(this);
        }

        public override void OnDeselected()
        {

        }

        public override void OnSelected()
        {

        }

        protected void OnHeroStartsWorking(GameButton button)
        {
            // Work started at any other station is ignored.
            if(button != _customer.currentStation)
                return;

            if (_context.Character.work) //We are trying to steal the work of another player
                return;

            Hero hero = Hero.Instance;

            //Is the customer asking for a product, and the hero doesn't have the product in inventory
            if (serviceAsked is ProductRequest productRequest && !hero.Inventory.ContainsProduct(productRequest.product))
                return;

            // Setting heroStartedWork is what lets OnHeroFinishedWorking go ahead. It also stops
            // update from raising quickServiceExpired.
            hero.IncreaseServiceChainCombo(_customer);
            heroStartedWork = true;

            // The as cast gives null for services that are not a HeroService, and DoHeroService
            // then returns at once.
            DoHeroService(serviceAsked as HeroService);
            GameEventSystem.Events.heroStartedCustomerInteraction.Invoke(_customer);

            // The receive animation plays unless a mini game was launched for this service.
            if (aGame == null || aGame.gameToStart == null || !aGame.gameToStart.IsMiniGame())
            {
                // Let trigger animation to customer (no QTE associated and not on interactive game station)
                serviceAsked.customerReceiveAnimation.StartPlayOn(_context.Character, hero.transformCached.position);
            }


            // When quick service is forbidden, every served customer gets one mood point.
            // Otherwise the point and the quickService event need three things: the work started
            // within quickServiceTime (timeInState is in milliseconds, so 2500 passes a limit of
            // 3000), the customer is not working, and the service is not a special quick service.
            if (Service.forbidQuickService)
            {
                _customer.mood.IncreaseMood(CustomerMood.MoodSource.Hero, 1);
            }
            else if (timeInState < serviceAsked.quickServiceTime && !_context.Character.work && !serviceAsked.specialQuickService)
            {
                _customer.mood.IncreaseMood(CustomerMood.MoodSource.Hero, 1);
                GameEventSystem.Events.quickService.Invoke(_customer);
            }

            _customer.mood.FreezeMood();

            // Ensure balloon stays closed, as sometimes done withing PlayOn
            _context.Character.CloseBalloon();
        }

        private void DoHeroService(HeroService heroService)
        {
            // A null or destroyed service fails Unity's object check, and the method then does
            // nothing.
            if (!heroService) return;
            
            //Character will play an anim, to show he received a service
            _customer.Character.PlaySFX(heroService.onDeliveredSFX);

            // aGame is kept so that OnHeroStartsWorking and OnHeroFinishedWorking can tell whether
            // a mini game was started.
            if (heroService.HasGame())
            {
                // Start QTE game or interactive game if there is one and we are not on a station with animation (work not started yet).
                aGame = new StartGameWithClient() {
                    customer = _customer, 
                    gameToStart = heroService.resultGame
                };
                aGame.Execute();
            }
        }

        protected IEnumerator CustomerWorks(bool increaseMoodAfterWork = true)
        {
            AnchorReference points = _context.currentStation.customerPoints;

            // Wait for hero and customer to be ready
            if (points?.Count > 1)
            {
                // This runs only when the station has more than one customer point. A null points
                // makes the lifted comparison false.
                yield return serviceAsked.customerReceiveAnimation.Stop(_context.Character);
                yield return _context.Character.FollowPoints(points, _context.Speed, false);
            }

            // While work is true, OnHeroStartsWorking returns early for this customer, and the
            // quick-service check treats the customer as busy.
            _context.Character.work = true;

            // do customer work anim
            _customer.Character.PlaySFX(serviceAsked.onCustomerStartWorkingSFX);
            // A zero-length work animation skips the customerStartedWork event and only stops the
            // receive animation.
            if (serviceAsked.customerWorkAnimation.duration > 0)
            {
                GameEventSystem.Events.customerStartedWork.Invoke(new CustomerAndAnimation()
                {
                    animation = serviceAsked.customerWorkAnimation,
                    customer = _customer
                });
                
                _context.Character.ClearCurrentFacialExpression();
                yield return serviceAsked.customerWorkAnimation.PlayOn(_context.Character, Hero.Instance.transformCached.position);
            }
            else
            {
                yield return serviceAsked.customerReceiveAnimation.Stop(_context.Character);
            }

            // Ready to work
            _context.Character.work = false;

            // The customer walks the station points again, this time with the final argument true.
            if (points?.Count > 1)
            {
                yield return _context.Character.FollowPoints(points, _context.Speed, true);
            }

            // The station adds a mood point only when the caller asks for it and the service is
            // not a special quick service. OnHeroFinishedWorking turns the point off after a mini
            // game.
            if (increaseMoodAfterWork && !serviceAsked.specialQuickService)
                _customer.mood.IncreaseMood(CustomerMood.MoodSource.Station, 1);

            _customer.mood.FreezeMood();

            GameEventSystem.Events.customerFinishedWork.Invoke(_customer);

            _customer.ValidateCurrentOrder();
        }

        protected void OnHeroFinishedWorking(GameButton button)
        {
            Station station = button as Station;
            // This state acts only on work finished at its own customer's station, and only after
            // OnHeroStartsWorking accepted the work.
            if (!station || station != _context.currentStation || !heroStartedWork)
                return;

            // Consume products if needed
            if (serviceAsked is ProductRequest)
            {
                ProductRequest pr = serviceAsked as ProductRequest;
                GameEventSystem.Events.inventoryProductConsumed.Invoke(pr.product);
            }

            // If no game was started, aGame is null, the null-conditional gives null, and null is
            // MiniGame is false.
            bool isMiniGame = aGame?.gameToStart.gamePrefab is MiniGame;

            StartCoroutine(CustomerWorks(!isMiniGame));
        }

        public override void update(float deltaTime)
        {
            // quickServiceExpired fires on the one frame on which timeInState crosses
            // quickServiceTime. With a limit of 3000 at 2990 ms and a 0.016 s frame, 2990 plus 16
            // is 3006, so it fires. On the next frame timeInState is already past the limit.
            if (!heroStartedWork && !Service.forbidQuickService 
                && timeInState <= serviceAsked.quickServiceTime 
                && timeInState + deltaTime * 1000 > serviceAsked.quickServiceTime
            )
            {
                GameEventSystem.Events.quickServiceExpired.Invoke(_customer);
            }
            
            if (_customer.mood.IsDead())
            {
                _customer.OnMoodDeadWhileAsking();
            }
            else
            {
                // base.update is what advances timeInState, so the time stops once the mood is
                // dead.
                base.update(deltaTime);
            }
        }
    }
}
