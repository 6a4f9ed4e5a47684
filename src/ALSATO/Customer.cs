/*
 * A customer of the shift. Spawned with a copy of its parameters (perks may add orders), it walks to its seat and
 * asks, order by order, for the order's station (the player selects it, hand up, and sends it there) and then for
 * the order's service, which the hero gives. With every order served it asks for the checkout, pays there with its
 * hearts and walks out. Its mood drops while it asks; if it dies the customer walks out unserved. Its balloons
 * speak for it: clicking one selects it (station asked), or sends the hero to its station or to the till.
 */
using System.Collections;
using ALSATO.LevelScheduling;
using ALSATO.StateParams;
using ALSATO.States;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;

namespace ALSATO
{
    public class Customer : CharacterBehaviour
    {
        public CustomerMood mood = new CustomerMood();
        [SerializeField] Transform[] luggage = new Transform[0];

        int orderIndex;
        bool updatable = true;
        Coroutine living;

        public CustomerParameters Parameters { get; private set; }

        public bool handUp { get; private set; }

        public CustomerParameters.Order currentOrder =>
            Parameters != null && orderIndex < Parameters.orderList.Count ? Parameters.orderList[orderIndex] : null;

        public SimpleInstancedMaterialControl[] materialControlers => GetComponentsInChildren<SimpleInstancedMaterialControl>(true);

        // Starts the customer's visit: it walks to its seat, then asks for the station of its first order.
        public void Init(CustomerParameters parameters, Station seat)
        {
            Parameters = parameters.Copy();
            orderIndex = 0;
            GameEventSystem.Events.onSetCustomerParameters.Invoke(this);
            mood.Init(this);
            living = living ?? StartCoroutine(Live());
            if (seat is WaitingStation)
            {
                GameEventSystem.Events.customerSpawned.Invoke(this);
            }
            currentStation = seat;
            if (seat)
            {
                seat.ReserveStation(this);
            }
            Do(new MoveToParam(seat), new AskForStationParam(currentOrder));
        }

        // Drops what was queued and does these steps in turn.
        void Do(params BaseParam[] steps)
        {
            ClearStateQueue();
            foreach (BaseParam step in steps)
            {
                EnqueueStateParam(step);
            }
            NextState();
        }

        IEnumerator Live()
        {
            while (true)
            {
                yield return null;
                if (updatable)
                {
                    mood.Tick(LevelScheduler.FloatLevelDeltaTime(this) * 1000f);
                }
            }
        }

        // A customer playing a game with the hero does not wait meanwhile.
        public new void SetUpdatable(bool value)
        {
            base.SetUpdatable(value);
            updatable = value;
        }

        public bool IsAskingForService() => GetCurrentStateType() == typeof(AskForServiceState);

        public BaseParam GetCurrentOrderParam() => new AskForServiceParam(currentOrder);

        // The order is served: asks for the next one's station, or for the checkout.
        public void ValidateCurrentOrder()
        {
            orderIndex++;
            Character.CloseBalloon();
            if (currentOrder != null)
            {
                Do(new AskForStationParam(currentOrder));
            }
            else if (CheckoutStation.Instance)
            {
                CheckoutStation.Instance.AddCustomerToQueue(this);
                Do(new ParamForState<AskForCheckoutState>());
            }
            else
            {
                Leave();
            }
            // Told once the customer has left the served order's state (hints look at the orders still asked).
            GameEventSystem.Events.onCustomerOrderChanged.Invoke(this);
        }

        // Paid at the till with its hearts (they fly to the score bar).
        public void CheckOut()
        {
            GameEventSystem.Events.customerStationaryCheckout.Invoke(this);
            Leave();
        }

        public void OnMoodDeadWhileAsking()
        {
            OnDeselected();
            Leave();
        }

        public void Leave()
        {
            if (CheckoutStation.Instance)
            {
                CheckoutStation.Instance.RemoveCustomerFromQueue(this);
            }
            for (int i = 0; i < luggage.Length; i++)
            {
                if (luggage[i] && luggage[i].parent != transformCached)
                {
                    ChangeLuggageParent(transformCached, i);
                }
            }
            Do(new GotoExitParam(GetExitPoint()));
        }

        protected virtual AnchorPoint GetExitPoint() => CustomerSpawner.GetFarthestExitPoint(this);

        public virtual void OnExitReached()
        {
            GameEventSystem.Events.customerExit.Invoke(this);
            Destroy(gameObject);
        }

        public void OnSelected()
        {
            if (handUp)
            {
                return;
            }
            handUp = true;
            Character.ShowOutline(true);
            GameEventSystem.Events.customerSelected.Invoke(this);
        }

        public void OnDeselected()
        {
            if (!handUp)
            {
                return;
            }
            handUp = false;
            Character.ShowOutline(false);
            if (Hero.Instance)
            {
                Hero.Instance.aCustomerIsSelected = false;
            }
            GameEventSystem.Events.customerDeselected.Invoke(this);
        }

        // Swaps two customers each asking for the station the other one holds.
        public static bool TryToSwapCustomersStations(Customer a, Customer b)
        {
            if (!a || !b || a == b || !a.currentStation || !b.currentStation || a.currentOrder == null || b.currentOrder == null
                || !(a.Machine.currentState is AskForStationState askA) || !(b.Machine.currentState is AskForStationState askB)
                || a.currentOrder.station != b.currentStation.parameters || b.currentOrder.station != a.currentStation.parameters)
            {
                return false;
            }
            Station stationOfA = a.currentStation;
            askA.GoToStation(b.currentStation);
            b.currentStation = stationOfA;
            askB.GoToStation(stationOfA);
            GameEventSystem.Events.customerSwap.Invoke(a);
            return true;
        }

        public void CreateStationBalloon(StationParameters stationParameters)
        {
            Character.Balloon = Singleton<BalloonManager>.Instance.CreateStationBalloon(Character.GetBalloonAnchorPosition(), stationParameters, this);
        }

        public void CreateServiceBalloon(Service service)
        {
            Character.Balloon = Singleton<BalloonManager>.Instance.CreateServiceBalloon(Character.GetBalloonAnchorPosition(), service, 1, this);
        }

        // Looks at the station it asks for (the till once served).
        public void OrientForNextStation()
        {
            Station next = currentOrder != null ? Station.GetBestAvailableStationWithParameters(currentOrder.station) : CheckoutStation.Instance;
            if (next)
            {
                Character.lookAtTarget = next.transformCached.position;
            }
        }

        // Puts a piece of its luggage down (or back on itself).
        public void ChangeLuggageParent(Transform parent, int index)
        {
            if (parent && index < luggage.Length && luggage[index])
            {
                luggage[index].SetParent(parent, false);
                luggage[index].localPosition = Vector3.zero;
            }
        }
    }
}
