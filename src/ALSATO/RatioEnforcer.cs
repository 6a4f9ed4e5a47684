/*
 * Base component for limiting the screen aspect ratio; subclasses implement Enforce(bool) to turn
 * the limit on or off. Start subscribes to level loading, location loading and popup open and
 * close events, taking the value from the level's location, the location or the popup's
 * enforceScreenRatio flag. A cheat toggle kept in the player profile flips one shared flag and
 * notifies every live instance through a static event. NoCorrectionNeeded compares the screen's
 * width/height with the configured maxRatio.
 */
using UnityEngine;
using UnityEngine.Events;
using ELRENOR;
using static ELRENOR.GameEventSystem;
using ELRENOR.Core;

namespace ALSATO
{
    public abstract class RatioEnforcer : MonoBehaviour
    {
        [SerializeField]
        public bool applyWhenEnable;
        
        protected bool lastEnforce;

        /// <summary>
        /// Static and profile-stored, so one value is shared by all enforcers and survives between
        /// sessions; it starts false.
        /// </summary>
        private static ELRENOR.PlayerData.ProfileBool enforceRatio = new ELRENOR.PlayerData.ProfileBool("ENFORCE_RATIO", false);

        /// <summary>
        /// Static so a single toggle reaches every enforcer that has subscribed in Start.
        /// </summary>
        private static readonly UnityEvent cheated = new UnityEvent();
        private UnityAction onCheated;

        protected abstract void Enforce(bool enforce);

        static string DisplayEnforceRatio() => $"RATIO :{(enforceRatio ? "FORCED".InRed() : "FREE".InBlue())}";

        [CheatFunction(CheatCategory.Perf, true, CustomMenuDisplay = nameof(DisplayEnforceRatio))]
        static void ToggleRatio()
        {
            enforceRatio.Value = !enforceRatio.Value;
            cheated.Invoke();
        }

        void OnEnable()
        {
            // With applyWhenEnable, enforcement starts on every enable, before any level or popup
            // event arrives.
            if (applyWhenEnable) Enforce(true);
        }

        /// <summary>
        /// Example: a 1920x1080 screen gives 1.78, so with maxRatio 2.0 it returns true and outputs
        /// 2.0; a 2400x1080 screen gives 2.22 and returns false.
        /// </summary>
        public static bool NoCorrectionNeeded(out float targetaspect)
        {
            float screenaspect = (float)Screen.width / (float)Screen.height;
            targetaspect = ScriptableObjectSingleton<ApplicationParameters>.Instance.maxRatio;
            return screenaspect <= targetaspect;
        }

        void Start()
        {
            // The delegate is kept so that OnDestroy can remove this exact listener from the
            // static event.
            cheated.AddListener(onCheated = () => Enforce(enforceRatio.Value));
            // Listeners are added inside Context(this) so that UnregisterFromAllEvents(this) in
            // OnDestroy can remove them together.
            using (var context = Context(this))
            {
                EventHolder eventHolder = context;
                

                //Level
                eventHolder.levelLoaded.AddListener((Level level) =>
                {
                    Enforce(level.location.enforceScreenRatio);
                });
                //Starting a new Location
                eventHolder.startingLocationLoad.AddListener((Location location) =>
                {
                    Enforce(location.enforceScreenRatio);
                });

                eventHolder.onOpenPopup.AddListener(p =>
                {
                    // Opening a ratio-enforcing popup only ever turns enforcement on; other popups
                    // leave it unchanged.
                    if (p.enforceScreenRatio) Enforce(true);
                });


                eventHolder.onClosedPopup.AddListener(p =>
                {
                    if (p.enforceScreenRatio) Enforce(!lastEnforce);
                });
            }
        }
        
        void OnDestroy()
        {
            cheated.RemoveListener(onCheated);
            UnregisterFromAllEvents(this);
        }


    }
}
