/*
 * Brings the shift's customers in: on spawnCustomer (the schedule) and createCustomer (a call) it instantiates the
 * customer prefab at the entrance and gives it a free seat of the waiting room; when every seat is taken the
 * customer comes in as soon as one frees. It keeps the customers of the level until they exit, and the exit points.
 * A quick assign scores its heart at once.
 */
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;

namespace ALSATO
{
    public class CustomerSpawner : Singleton<CustomerSpawner>
    {
        [SerializeField] Customer customerPrefab;
        [SerializeField] Transform entrance;
        [Tooltip("Dresses each new customer in another look; leave null to spawn the customer prefab as it is")]
        [SerializeField] CharacterBuilder characterBuilder;
        [SerializeField] AnchorReference exitPoints;

        public List<Customer> activeCustomers = new List<Customer>();
        readonly Queue<CustomerParameters> waitingOutside = new Queue<CustomerParameters>();

        void OnEnable()
        {
            using (var events = GameEventSystem.Context(this))
            {
                events.spawnCustomer.AddListener(Spawn);
                events.createCustomer.AddListener(Spawn);
                events.customerExit.AddListener(customer => activeCustomers.Remove(customer));
                events.customerLeftWaitingStation.AddListener(customer => SpawnWaitingOutside());
                events.quickAssign.AddListener(customer => GameEventSystem.Events.quickAssignHeartReachedScore.Invoke());
            }
        }

        void OnDisable()
        {
            GameEventSystem.UnregisterFromAllEvents(this);
        }

        public static bool ActiveClients() => Exists() && (Instance.activeCustomers.Count > 0 || Instance.waitingOutside.Count > 0);

        // The exit point farthest from the character (null without exit points: it leaves where it stands).
        public static AnchorPoint GetFarthestExitPoint(CharacterBehaviour character)
        {
            AnchorReference exits = Exists() ? Instance.exitPoints : null;
            AnchorPoint farthest = null;
            Vector3 from = character.transformCached.position;
            for (int i = 0; exits != null && i < exits.Count; i++)
            {
                if (farthest == null || (exits[i].WorldPosition - from).sqrMagnitude > (farthest.WorldPosition - from).sqrMagnitude)
                {
                    farthest = exits[i];
                }
            }
            return farthest;
        }

        public T InstantiateCustomer<T>() where T : Customer
        {
            Vector3 position = entrance ? entrance.position : transformCached.position;
            GameObject customer = Instantiate(customerPrefab.gameObject, position, Quaternion.identity);
            customer.SetActive(true);
            if (characterBuilder)
            {
                // Dressed in the look that follows the last customer's.
                CharacterBuilder.BuildParameters look = characterBuilder.buildParameters;
                look.SetGameObject(customer);
                look.Randomize(characterBuilder);
                characterBuilder.Build(ref look, position);
                characterBuilder.buildParameters = look;
            }
            return customer.GetComponent<T>();
        }

        void Spawn(CustomerParameters parameters)
        {
            WaitingStation seat = WaitingStation.GetFreeWaitingStation();
            if (!seat)
            {
                waitingOutside.Enqueue(parameters);
                return;
            }
            Customer customer = InstantiateCustomer<Customer>();
            activeCustomers.Add(customer);
            customer.Init(parameters, seat);
        }

        void SpawnWaitingOutside()
        {
            if (waitingOutside.Count > 0 && WaitingStation.GetFreeWaitingStation())
            {
                Spawn(waitingOutside.Dequeue());
            }
        }
    }
}
