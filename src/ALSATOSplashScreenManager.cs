/*
 * Holds the splash flow until localization reports it has loaded. It then either launches the game
 * at once, when SDKs are disabled or consent was stored earlier, or shows the consent panel and
 * language button on the canvas. OnEnable sets quality by device type, hides the cheat manager,
 * subscribes to the localization event and wires the consent buttons. OnDisable drops every event
 * subscription this object owns and unwires the consent buttons. Accepting consent stores it in
 * PlayerPrefs under the same key HasAcceptedGDPR reads, so later launches skip the panel.
 */
using ELRENOR;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
public class ALSATOSplashScreenManager : SplashscreenManager
{
    [SerializeField]
    GameObject _gdpr;
    [SerializeField]
    Button _acceptGdprButton;
    [SerializeField]
    Button _privacyPolicyGdprButton;
    [SerializeField]
    GameObject _languageButton;
    [SerializeField]
    string _gdprLink;
    [SerializeField]
    GameQuality gameQuality;

    bool locaLoaded = false;

    protected override IEnumerator LoadFirstScene()
    {
        // Polls once per frame. locaLoaded is set only by the localizationLoaded listener
        // registered in OnEnable, so the coroutine keeps waiting until that event fires.
        while (!locaLoaded)
        {
            yield return null;
        }

        // disableSDKs is written by LoadJsonConfigData.FetchConfig from the config file.
        if (disableSDKs || HasAcceptedGDPR())
        {
            LaunchGame();
            yield break;
        }

        // From here the consent UI stays up, and the game launches only from OnAcceptButtonGdpr.
        _canvas.enabled = true;
        if (_gdpr)
        {
            _gdpr.gameObject.SetActive(true);
        }

        if (_languageButton)
        {
            _languageButton.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Raises the open and close loading-screen events around the scene load, all within the same
    /// call.
    /// </summary>
    static void LaunchGame()
    {
        GameEventSystem.Events.requestOpenLoadingScreen.Invoke();
        UnityEngine.SceneManagement.SceneManager.LoadScene(sceneBuildIndex: 1);
        GameEventSystem.Events.requestCloseLoadingScreen.Invoke();
    }

    private void OnEnable()
    {
        switch (SystemInfo.deviceType)
        {
            case DeviceType.Handheld:
                ScriptableObjectSingleton<GameQualityManager>.Instance.SetQuality(quality: 1);
                break;
            case DeviceType.Desktop:
                ScriptableObjectSingleton<GameQualityManager>.Instance.SetQuality(quality: 2);
                break;
        }

        ALSATO.CheatManager.Instance.Show = false;

        // The listener is registered with this as its owner, so UnregisterFromAllEvents in
        // OnDisable can remove it.
        GameEventSystem.Events.localizationLoaded.AddListener(() =>
        {
            locaLoaded = true;
        }, this);

        // The value is discarded; the read exists only to touch the Localization singleton and its
        // CurrentLanguage getter.
        _ = ScriptableObjectSingleton<Localization>.Instance.CurrentLanguage;

        if (_acceptGdprButton)
        {
            _acceptGdprButton.onClick.AddListener(OnAcceptButtonGdpr);
        }

        if (_privacyPolicyGdprButton)
        {
            _privacyPolicyGdprButton.onClick.AddListener(OnPrivacyPolicyLink);
        }

        // Hides the consent panel and language button if they were left active in the scene, so
        // they appear only when LoadFirstScene decides consent is needed.
        if (_gdpr && _gdpr.gameObject.activeSelf)
        {
            _gdpr.gameObject.SetActive(false);
            _languageButton.gameObject.SetActive(false);
        }
    }

    private void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);

        if (_acceptGdprButton)
        {
            _acceptGdprButton.onClick.RemoveListener(OnAcceptButtonGdpr);
        }

        if (_privacyPolicyGdprButton)
        {
            _privacyPolicyGdprButton.onClick.RemoveListener(OnPrivacyPolicyLink);
        }
    }

    void OnPrivacyPolicyLink()
    {
        Application.OpenURL(_gdprLink);
    }

    void OnAcceptButtonGdpr()
    {
        // Same key, and the value 1, that HasAcceptedGDPR checks.
        PlayerPrefs.SetInt("GDPRAccepted", 1);

        LaunchGame();
    }

    /// <summary>
    /// A missing key defaults to 0, so a fresh install counts as not accepted.
    /// </summary>
    bool HasAcceptedGDPR()
    {
        return PlayerPrefs.GetInt("GDPRAccepted", 0) == 1;
    }
}
