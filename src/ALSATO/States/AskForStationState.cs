/*
 * Keeps a customer waiting to be sent to a station of the ordered type. begin picks the best
 * matching station and PrepareCustomer shows its balloon and listens for clicks under this state.
 * Clicking the customer's balloon or current station selects it. A later click on a free matching
 * station calls GoToStation, a click on an occupied matching station tries a swap, and any other
 * station blinks an error. update raises quickAssignExpired once, deals with a dead mood and
 * refreshes the balloon sprite when the best station changes. end ignores further events,
 * deselects and unregisters.
 */
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;
using ALSATO.LevelScheduling;
using ALSATO.StateParams;

namespace ALSATO.States
{
    public class AskForStationState : CharacterState
    {
        protected AskForStationParam myParams;
        protected Customer _customer;
        protected Station currentStationAsked;
        protected bool selected = false;
        
        bool ignoreEvents;

        public override void begin()
        {
            // This is cleared on each begin because end sets it.
            ignoreEvents = false;
            
            base.begin();

            myParams = baseParam as AskForStationParam;
            _customer = _context as Customer;

            // The station found here decides which sprite the balloon shows. update keeps that
            // choice current.
            currentStationAsked = Station.GetBestAvailableStationWithParameters(myParams.order.station);
            
            PrepareCustomer();
            
            // The mood timing comes from the station the customer stands at now, not from the
            // station asked for.
            var parameters = _context.currentStation.parameters;
            _customer.mood.SetStateToBeforeMoodDropping(parameters.beforeCustomerMoodDroppingDuration, parameters.customerMoodDroppingDuration);

            GameEventSystem.Events.customerAskStation.Invoke(_customer);
        }

        protected virtual void PrepareCustomer()
        {
            selected = false;
            
            _customer.CreateStationBalloon(currentStationAsked.parameters);
            _customer.OrientForNextStation();
            
            using (GameEventSystem.Context(this))
            {
                EventHolder events = GameEventSystem.Events;
                events.gameButtonClicked.AddListener(OnGameButtonClicked);
                events.stationClicked.AddListener(StationClicked);
                events.stationBalloonClicked.AddListener(OnStationBalloonClicked);
                events.customerUnSelectRequest.AddListener(OnCustomerUnselectRequest);
            }
        }

        public override void end()
        {
            // This is set first so that any of this state's listeners that are called during
            // teardown return early.
            ignoreEvents = true;

            base.end();
            
            OnDeselected();
            GameEventSystem.UnregisterFromAllEvents(this);
        }


        void OnGameButtonClicked(GameButton gameButton)
        {
            if (ignoreEvents)
                return;
            
            // Station clicks are handled by StationClicked, and any other game button deselects
            // the customer.
            if (gameButton is Station)
                return;

            OnDeselected();
        }

        /// <summary>
        /// Called on balloon click, and station click
        /// </summary>
        bool Swap(Customer aCustomer)
        {
            // Returns true when the two customers' stations were swapped.
            return Customer.TryToSwapCustomersStations(_customer, aCustomer);            
        }

        void OnStationBalloonClicked(Customer aCustomer)
        {
            if (ignoreEvents)
                return;
            
            //Another customer has its balloon, is trying to swap with this one
            if (aCustomer == _customer)
            {
                OnSelected();
                return;
            }

            //This customer has its balloon, is trying to swap with another one
            if (_customer.handUp)
            {
                OnDeselected();
                if (Swap(aCustomer))
                {
                    aCustomer.OnDeselected();
                }
            }
        }

        protected void StationClicked(Station station)
        {
            if (ignoreEvents)
                return;
            
            // Clicking the station this customer occupies selects the customer.
            if (station.GetOccupant() == _customer)
            {
                OnSelected();
                return;
            }

            // A click on another station is treated as a command only while _customer.handUp is
            // set.
            if (_customer.handUp)
            {
                OnDeselected();
                
                if (station.IsFree() && station.parameters == myParams.order.station)
                {
                    GoToStation(station);
                }
                else if (station.IsOccupied() && station.parameters == myParams.order.station)
                {
                    Customer toBeMoved = station.GetOccupant();
                    if (!Swap(toBeMoved))
                    {
                        station.ErrorBlink();
                    }
                }
                else
                {
                    station.ErrorBlink();
                }
            }

        }

        public void GoToStation(Station station)
        {
            // The current heart is refilled and the mood frozen so that the customer loses no mood
            // while moving.
            _customer.mood.RefillCurrentHeart();
            _customer.mood.FreezeMood();
            
            OnGotoStation();

            // The old station is freed before the new one is reserved, and currentStation then
            // points at the new one.
            _customer.currentStation.FreeStation();

            station.ReserveStation(_customer);
            _customer.currentStation = station;

            // The order's state is queued, and the MoveToParam below becomes the current state, so
            // the order runs after the move.
            _context.EnqueueStateParam(_customer.GetCurrentOrderParam());
            MoveToParam paramMoveToParam = new MoveToParam(station);
            _machine.changeState(paramMoveToParam);
        }

    #region Events
        protected virtual void OnGotoStation()
        {
            // timeInState is in milliseconds, like timeForQuickAssign.
            if (timeInState < ScriptableObjectSingleton<GameParameters>.Instance.timeForQuickAssign)
            {
                GameEventSystem.Events.quickAssign.Invoke(_customer);
            }
            if (_customer.Character.voicePack)
            {
                _customer.Character.PlaySFX(_customer.Character.voicePack.sendCustomerToStation);
            }
        }
        private void OnCustomerUnselectRequest(Customer customer)
        {
            if (customer == _customer)
                OnDeselected();
        }
        #endregion
        
        public override void OnDeselected()
        {
            selected = false;
            _customer.OnDeselected();
        }

        public override void OnSelected()
        {
            // Repeated clicks on a customer who is already selected do nothing.
            if (selected)
                return;
            selected = true;
            _customer.OnSelected();
            
            Hero.Instance.aCustomerIsSelected = true;
        }

        public override void update(float deltaTime)
        {
            // The same one-frame threshold test as the quick-service check: the event fires only
            // on the frame on which timeInState passes timeForQuickAssign.
            if (timeInState <= ScriptableObjectSingleton<GameParameters>.Instance.timeForQuickAssign
                && timeInState + deltaTime * 1000 > ScriptableObjectSingleton<GameParameters>.Instance.timeForQuickAssign)
            {
                GameEventSystem.Events.quickAssignExpired.Invoke(_customer);
            }

            if (_customer.mood.IsDead())
            {
                OnDeselected();
                _customer.OnMoodDeadWhileAsking();
            }
            else if (_customer.Character.HasBalloon())
            {
                // The sprite is changed only when the best available matching station differs from
                // the one shown.
                Station newBestAvailableStation = Station.GetBestAvailableStationWithParameters(myParams.order.station);
                if (newBestAvailableStation != currentStationAsked)
                {
                    currentStationAsked = newBestAvailableStation;
                    _customer.Character.GetBalloon().ChangeBalloonDisplayedSprite(currentStationAsked.parameters.balloonSprite);
                }
            }
            
            base.update(deltaTime);
            
        }
    }
}
