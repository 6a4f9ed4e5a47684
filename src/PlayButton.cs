/*
 * Button handler that raises the objective-screen-closed event when play is clicked.
 */
using ELRENOR;
using UnityEngine;

public class PlayButton : MonoBehaviour
{
    public void OnPlayClicked() {
        GameEventSystem.Events.objectiveScreenClosed.Invoke();
    }
}
