/*
 * Keeps a customer waiting to be served at the checkout. begin shows a balloon built from the
 * checkout's parameters, starts the mood countdown, turns the customer, moves the luggage to the
 * station's luggage point and announces the request. update sends a customer whose mood has run
 * out to the farthest exit, after taking them out of the checkout queue. Selection does nothing in
 * this state.
 */
using ELRENOR;
using ELRENOR.Core;
using ALSATO.StateParams;
using UnityEngine;

namespace ALSATO.States
{
    public class AskForCheckoutState : CharacterState
    {
        protected Customer _customer;
        
        public override void begin()
        {
            base.begin();
            // The context must be a Customer. The as cast gives null otherwise, and every later
            // use would fail.
            _customer = _context as Customer;

            var parameters = CheckoutStation.Instance.parameters;

            _customer.CreateStationBalloon(parameters);
            _customer.mood.SetStateToBeforeMoodDropping(parameters.beforeCustomerMoodDroppingDuration, parameters.customerMoodDroppingDuration);
            _customer.OrientForNextStation();

            var station = _customer.currentStation;
            // The luggage moves only when the customer has a current station.
            if (station)
            {
                _customer.ChangeLuggageParent(station.luggagePoint, 0);
            }

            GameEventSystem.Events.customerAskCheckout.Invoke(_customer);
        }

        public override void OnDeselected() { }

        public override void OnSelected() { }

        public override void update(float deltaTime)
        {
            if (_customer.mood.IsDead())
            {
                CheckoutStation.Instance.RemoveCustomerFromQueue(_customer);
                // The queued states are cleared first, so that nothing queued earlier runs after
                // the walk to the exit.
                _context.ClearStateQueue();
                var paramGotoExit = new GotoExitParam(CustomerSpawner.GetFarthestExitPoint(_context));
                _machine.changeState(paramGotoExit);
            }

        }
    }
}
