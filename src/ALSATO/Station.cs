/*
 * A place where a customer is served. A customer reserves it on its way there and holds it until it goes on; a
 * click (on it, or on the balloon of its customer asking for a service) raises stationClicked (a selected customer is
 * sent to it) and sends the hero to serve the customer who asks for a service here. Stations register themselves while enabled, for the static lookups. A challenge may put it
 * out of order for some services: then no customer can be sent to it.
 */
using System.Collections.Generic;
using ALSATO.StateParams;
using ELRENOR;
using UnityEngine;

namespace ALSATO
{
    public class Station : GameButton
    {
        static readonly List<Station> stations = new List<Station>();

        public StationParameters parameters;
        public AnchorReference customerPoints;
        public AnchorReference simpleGamePoint;
        public Transform luggagePoint;

        Customer occupant;
        bool parametersInstantiated, outOfOrder;

        protected override void OnEnable()
        {
            base.OnEnable();
            stations.Add(this);
            GameEventSystem.Events.serviceBalloonClicked.AddListener(OnServiceBalloonClicked, this);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            stations.Remove(this);
        }

        public static int GetStationsCount() => stations.Count;

        public static Station GetStation(int index) => stations[index];

        public static void GetMatchingStations(StationParameters stationParameters, List<Station> result)
        {
            foreach (Station station in stations)
            {
                if (station.parameters == stationParameters && !station.outOfOrder)
                {
                    result.Add(station);
                }
            }
        }

        // A free station of that kind, else one of that kind (null when the level has none).
        public static Station GetBestAvailableStationWithParameters(StationParameters stationParameters)
        {
            Station best = null;
            foreach (Station station in stations)
            {
                if (station.parameters == stationParameters)
                {
                    if (station.IsFree())
                    {
                        return station;
                    }
                    best = best ? best : station;
                }
            }
            return best;
        }

        public bool IsFree() => !occupant && !outOfOrder;

        public bool IsOccupied() => occupant;

        public Customer GetOccupant() => occupant;

        public void ReserveStation(Customer customer) => occupant = customer;

        public virtual void FreeStation() => occupant = null;

        public void ErrorBlink()
        {
            if (materialControler)
            {
                materialControler.ErrorBlink();
            }
        }

        // Out of order while broken if it gives one of the unavailable services (any service when none are given).
        public void SetIsOutOfOrder(bool isOutOfOrder, List<Service> unavailableServices)
        {
            bool concerned = unavailableServices == null || unavailableServices.Count == 0;
            foreach (Service service in parameters ? parameters.services : new Service[0])
            {
                concerned |= unavailableServices != null && unavailableServices.Exists(s => s == service);
            }
            outOfOrder = isOutOfOrder && concerned;
        }

        // Gives the station its own copy of its parameters (once), for perks and upgrades to change.
        public void InstantiateStationParameters()
        {
            if (parametersInstantiated || !parameters)
            {
                return;
            }
            parametersInstantiated = true;
            StationParameters copy = Instantiate(parameters);
            copy.name = parameters.name;
            copy.services = (Service[])parameters.services.Clone();
            parameters = copy;
        }

        public override void ApplyUpgradeLevel(int upgrade)
        {
            base.ApplyUpgradeLevel(upgrade);
            if (AvailableUpgrades[upgrade].balloonSprite)
            {
                InstantiateStationParameters();
                parameters.balloonSprite = AvailableUpgrades[upgrade].balloonSprite;
            }
        }

        public override void OnClicked()
        {
            GameEventSystem.Events.stationClicked.Invoke(this);
            base.OnClicked();
        }

        // The balloon of the customer asking for a service here stands for the station.
        void OnServiceBalloonClicked(Customer customer)
        {
            if (customer == occupant)
            {
                OnClicked();
            }
        }

        // The hero serves the customer asking for a service here, if it has the product asked for and the station
        // is not out of order.
        public override bool CanHeroWorkOnButton(Hero hero)
        {
            if (!base.CanHeroWorkOnButton(hero) || outOfOrder || !occupant || !occupant.IsAskingForService())
            {
                return false;
            }
            return !(occupant.currentOrder.service is ProductRequest request) || hero.Inventory.ContainsProduct(request.product);
        }

        // The hero works with its animation for the service asked for.
        public override BaseParam[] CreateStateParams()
        {
            TimedAnimation animation = occupant && occupant.currentOrder?.service is HeroService service ? service.heroTimedAnimation : workAnimation;
            return new BaseParam[] { new WorkStateParam<GameButton>(this) { timedAnimation = animation } };
        }

        // Customers sit at the first customer point.
        public override AnchorPoint GetNearestCharacterPoint(CharacterBehaviour character)
        {
            return character is Customer && customerPoints != null && customerPoints.Count > 0 ? customerPoints[0] : base.GetNearestCharacterPoint(character);
        }
    }
}
