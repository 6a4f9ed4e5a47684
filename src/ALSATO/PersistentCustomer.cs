/*
 * A customer who lives in the scene at its spawn station. Woken with parameters it asks from there like a customer
 * from the waiting room; served (or fed up) it goes back there instead of leaving, and may be woken again.
 */
using ELRENOR;
using UnityEngine;

namespace ALSATO
{
    public class PersistentCustomer : Customer
    {
        [SerializeField] PersistentCustomerSpawnStation spawnStation;

        public bool IsActive { get; private set; }

        public void Wake(CustomerParameters parameters)
        {
            IsActive = true;
            if (CustomerSpawner.Exists())
            {
                CustomerSpawner.Instance.activeCustomers.Add(this);
            }
            Init(parameters, spawnStation);
        }

        protected override AnchorPoint GetExitPoint() => spawnStation ? spawnStation.GetNearestCharacterPoint(this) : null;

        public override void OnExitReached()
        {
            IsActive = false;
            currentStation = spawnStation;
            if (spawnStation)
            {
                spawnStation.ReserveStation(this);
            }
            GameEventSystem.Events.customerExit.Invoke(this);
        }
    }
}
