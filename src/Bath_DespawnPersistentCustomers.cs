using ELRENOR;
using static ELRENOR.GameEventSystem;
using UnityEngine;

public class Bath_DespawnPersistentCustomers : MonoBehaviour
{
    private void OnEnable() => Events.outroStarted.AddListener(DespawnCustomers, this);

    private void DespawnCustomers()
    {
        var levelVisibilities = FindObjectsOfType<ALSATO.PersistentCustomer>();
        foreach (var levelVisibility in levelVisibilities)
        {
            Destroy(levelVisibility.gameObject);
        }
    }

    private void OnDisable() => UnregisterFromAllEvents(this);
}
