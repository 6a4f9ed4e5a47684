/*
 * Destroys every active PersistentCustomer game object when the outro-started event fires,
 * subscribing on enable and removing all of this component's listeners on disable.
 */
using ELRENOR;
using static ELRENOR.GameEventSystem;
using UnityEngine;

public class Bath_DespawnPersistentCustomers : MonoBehaviour
{
    private void OnEnable() => Events.outroStarted.AddListener(DespawnCustomers, this);

    private void DespawnCustomers()
    {
        var persistentCustomers = FindObjectsOfType<ALSATO.PersistentCustomer>();
        foreach (var customer in persistentCustomers)
        {
            Destroy(customer.gameObject);
        }
    }

    private void OnDisable() => UnregisterFromAllEvents(this);
}
