/*
 * Opens the achievements popup, activating its object before calling Open because the popup
 * deactivates itself after initialising.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class AchievementsButton : MonoBehaviour
{    
    [SerializeField] private AchievementsPopup achievementsWindow;

    public void OpenAchievements()
    {
        achievementsWindow.gameObject.SetActive(true);
        achievementsWindow.Open();
    }
}
