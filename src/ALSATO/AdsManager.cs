/*
 * Tracks whether ads are in use and exposes their state to coroutines. Remote settings drive two
 * switches: adsEnabled, read in Start into UseAdsRemoteValue, and stopOnAdError, read lazily and
 * mirrored into PlayerPrefs. Status reports NotUsingAds whenever UseAdsRemoteValue is false, and
 * AdsProgress is a yield instruction that holds a coroutine only while Status is AdPlaying. Static
 * cheat-menu entries toggle test mode or the remote flag, show the segment or start a test ad, and
 * WarnAboutAdsProblem shows one shared error popup until it is answered.
 */
using ELRENOR;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ALSATO
{
    public class AdsManager : Singleton<AdsManager>
    {
        [SerializeField] private float adsTimeout = 5;
        [SerializeField] private string iOSUnityAdsID = "YOUR_IOS_UNITY_ADS_GAME_ID";
        [SerializeField] private string androidUnityAdsID = "YOUR_ANDROID_UNITY_ADS_GAME_ID";

        const bool defaultTestMode = false;
        static PlayerData.ProfileBool testMode = new PlayerData.ProfileBool("AdsTestMode", defaultTestMode);
        static string ShowTestMode()
        {
            return $"Toggle Ads Test Mode {testMode.Value}";
        }

        [CheatFunction(CheatCategory.Global, true, CustomMenuDisplay = "ShowTestMode")]
        static void ToggleAdsTestMode()
        {
            testMode.Value = !testMode.Value;
        }

        [HideInInspector]
        public bool UseAdsRemoteValue = false;

        private Canvas myCanvas;

        private AdsStatus _status;
        private AdsProgress _progress;

        private static bool? _stopOnAdError;

        /// <summary>
        /// Resolved once per run and cached in _stopOnAdError. A remote value other than the
        /// "Error" fallback is saved to PlayerPrefs and used; otherwise the last saved value is
        /// used, defaulting to "Yes". Any string except "No" gives true.
        /// </summary>
        public static bool StopOnAdError
        {
            get
            {
                if (_stopOnAdError == null)
                {
                    string value = RemoteSettings.GetString("stopOnAdError", "Error");
                    if (value == "Error")
                    {
                        value = PlayerPrefs.GetString("stopOnAdError", "Yes");
                    }
                    else
                    {
                        PlayerPrefs.SetString("stopOnAdError", value);
                    }
                    _stopOnAdError = value != "No";
                }
                return (bool)_stopOnAdError;
            }
        }


        public enum AdsStatus
        {
            NotUsingAds,
            AdPlaying,
            AdPlayed,
            PlayError
        }

        /// <summary>
        /// The private setter writes _status even while remote ads are off; the stored value only
        /// shows through once UseAdsRemoteValue is true.
        /// </summary>
        public AdsStatus Status
        {
            get {
                if (!UseAdsRemoteValue)
                {
                    // If the user cannot see the ads, then it means that we will not take care of ads.
                    return AdsStatus.NotUsingAds;
                }
                return _status;
            }
            private set => _status = value;
        }

        public AdsProgress Progress
        {
            get
            {
                // Created on first access and reused, so every caller yielding on Progress waits
                // on the same instance bound to this manager.
                _progress = _progress ?? new AdsProgress(this);
                return _progress;
            }
        }

        static string DisplaySegment()
        {
            return "Segment " + RemoteSettings.GetString("segment", "Unknown");
        }

        [CheatFunction(CheatCategory.Data, true, CustomMenuDisplay = "DisplaySegment")]
        static void ShowSegment()
        {
        }

        static string DisplayShowAddsRemoteValue()
        {
            if (Singleton<AdsManager>.Instance.UseAdsRemoteValue)
            {
                return "Remote ads : ON".InBlue();
            }
            else
            {
                return "Remote ads : OFF".InRed();
            }
        }

        [CheatFunction(CheatCategory.Data, true, CustomMenuDisplay = "DisplayShowAddsRemoteValue")]
        static void ShowAdsRemoteValue ()
        {
            // Changes the flag only until Start reads adsEnabled again.
            Instance?.ToggleAdsInternal();
        }

        [CheatFunction(CheatCategory.Global, true)]
        static void TestAd()
        {
            if (Instance)
            {
                // ShowAd is a coroutine, so it runs only when started on a MonoBehaviour such as
                // the instance.
                Instance.StartCoroutine(Instance.ShowAd(null, "rewardedVideo", ignoreRemoteUseAdsValue: true));
            }
        }

        void ToggleAdsInternal ()
        {
            UseAdsRemoteValue = !UseAdsRemoteValue;
        }

        protected override void Awake()
        {
            base.Awake();
            myCanvas = GetComponent<Canvas>();
            myCanvas.enabled = false; // Hack for AdMob.

            // Starting at NotUsingAds means a coroutine yielding on Progress right after startup
            // does not wait.
            Status = AdsStatus.NotUsingAds;
        }

        void Start()
        {
            // Read in Start rather than Awake; until then the field keeps its own value, false by
            // default, and Status reports NotUsingAds.
            UseAdsRemoteValue = RemoteSettings.GetBool("adsEnabled");
            Debug.Log(("UseAdsRemoteValue :" + UseAdsRemoteValue.ToString()).InGreen());
        }

        /// <summary>
        /// Resets the singleton's status to NotUsingAds and then yields this manager's Progress,
        /// whose keepWaiting is false for that status, so the coroutine finishes on its next
        /// resume.
        /// </summary>
        public IEnumerator ShowAd(Level level = null, string RewardedZoneId = "rewardedVideo", bool ignoreRemoteUseAdsValue = false)
        {
            Debug.Log("AdsManager.showAdd");
            var adManager = Singleton<AdsManager>.Instance;
            if (!adManager)
            {
                Debug.Log("No adManager");
                yield break;
            }

            adManager.Status = AdsStatus.NotUsingAds;
            yield return Progress;
        }

        static TMPPopupDialog errorDialog;
        /// <summary>
        /// errorDialog is the guard: while a popup exists, further calls return at once, and the
        /// first caller's loop keeps waiting until ErrorAnswered clears the field.
        /// </summary>
        public static IEnumerator WarnAboutAdsProblem()
        {
            if (errorDialog)
            {
                yield break;
            }

            var gameParameters = ScriptableObjectSingleton<GameParameters>.Instance;
            errorDialog = PopupManager.PopWindow<TMPPopupDialog>(PopupManager.popupList.dialogPopup);
            errorDialog.Init(ErrorAnswered, gameParameters.adsNetworkErrorTitle, gameParameters.adsNetworkErrorMessage, errorDialog.ok);
            while (errorDialog)
            {
                yield return null;
            }
        }

        static void ErrorAnswered(int a)
        {
            // The field is cleared only in the Close callback, which ends the waiting loop and
            // allows the next warning.
            errorDialog.Close(() => { errorDialog = null; });
        }



        /// <summary>
        /// Unity checks keepWaiting each frame, so yielding this pauses a coroutine exactly while
        /// Status is AdPlaying; because Status reports NotUsingAds when remote ads are off, turning
        /// the flag off also ends the wait.
        /// </summary>
        public class AdsProgress : CustomYieldInstruction
        {
            private AdsManager myManager;

            internal AdsProgress(AdsManager manager)
            {
                myManager = manager;
            }

            public AdsStatus Status => myManager.Status;

            public override bool keepWaiting => myManager.Status == AdsStatus.AdPlaying;
        }

    }
}
