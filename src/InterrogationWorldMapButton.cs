/*
 * World map button handler that requests the loading screen and then starts the configured
 * interrogation level through the levels manifest.
 */
using System.Collections;
using System.Collections.Generic;
using ALSATO;
using ELRENOR;
using UnityEngine;

public class InterrogationWorldMapButton : ELRENORMono
{
    [SerializeField] private InterrogationLevel level;
    public void OnButtonPressed()
    {
        StartCoroutine(StartInterrogationCoroutine());
    }

    private IEnumerator StartInterrogationCoroutine()
    {
        GameEventSystem.Events.requestOpenLoadingScreen.Invoke();
        
        // The manager asks to close the loading screen once the first speech node plays.
        LevelsManifest.StartLevel(level);

        yield break;
    }
}
