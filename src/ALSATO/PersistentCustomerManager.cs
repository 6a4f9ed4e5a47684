/*
 * Wakes the persistent customers of the scene when the schedule asks for one (findPersistentCustomer): the first
 * one at rest takes the parameters.
 */
using ELRENOR;
using UnityEngine;

namespace ALSATO
{
    public class PersistentCustomerManager : Singleton<PersistentCustomerManager>
    {
        void OnEnable()
        {
            // A persistent customer can be woken only while this manager is enabled; disabling it
            // removes all of its listeners.
            GameEventSystem.Events.findPersistentCustomer.AddListener(Wake, this);
        }

        void OnDisable()
        {
            GameEventSystem.UnregisterFromAllEvents(this);
        }

        /// <summary>
        /// Scans the scene on each call. The result is true as soon as one persistent customer is
        /// awake.
        /// </summary>
        public static bool ActiveClients()
        {
            foreach (PersistentCustomer customer in FindObjectsOfType<PersistentCustomer>())
            {
                if (customer.IsActive)
                {
                    return true;
                }
            }
            return false;
        }

        void Wake(CustomerParameters parameters)
        {
            // The first customer at rest, in the order FindObjectsOfType returns them, takes the
            // parameters. Customers that are already awake are passed over.
            foreach (PersistentCustomer customer in FindObjectsOfType<PersistentCustomer>())
            {
                if (!customer.IsActive)
                {
                    customer.Wake(parameters);
                    return;
                }
            }
            // When every customer is awake, the request is dropped after this warning.
            Debug.LogWarning("No persistent customer at rest for " + parameters);
        }
    }
}
