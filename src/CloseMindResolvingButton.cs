/*
 * When the button is pressed, calls LevelsManifest.GotoLocation with the serialized world-map
 * location.
 */
using ALSATO;
using ELRENOR;
using UnityEngine;

public class CloseMindResolvingButton : ELRENORMono
{
    [SerializeField] private ALSATO.Location worldMapLocation;
    public GameObject notificationObject;

    private void OnEnable()
    {
    }

    public void OnButtonPressed()
    {
        LevelsManifest.GotoLocation(worldMapLocation);
    }
}
