/*
 * The game's tuning values, one asset (Resources/Parameters/GameParameters): scores and combos, hint delays,
 * durations in milliseconds, the highlight look of objects, the shop and mini-game prefabs, the difficulty levels,
 * the way the next customer is called, the number of free levels, and the ads error texts.
 */
using System;
using ALSATO.LevelScheduling;
using ELRENOR;
using UnityEngine;

namespace ALSATO
{
    /// <summary>
    /// Read through ScriptableObjectSingleton&lt;GameParameters&gt;.Instance, as GameDifficulty
    /// does.
    /// </summary>
    public class GameParameters : ScriptableObjectSingleton<GameParameters>
    {
        /// <summary>
        /// Selects the class that GetCustomerCaller creates; none maps to no caller at all.
        /// </summary>
        public enum eCustomerCaller { none, callAdditionalClient, surchargeCustomerCreator }

        [Header("Score")]
        public int moneyForEachStarReached;
        public int swapCustomersPoints;
        public int quickAssignPoints;
        public int heartPoints;
        public float challengeScoreFactor;
        public int checkoutComboPoints;
        public int goldenCheckoutComboPoints;
        public int serviceChainComboPoints;
        public int checkoutComboStartsOnClient;
        public int timeForQuickAssign;

        [Header("Mood")]
        public int maxMoodGainForSimpleGame;
        public int maxMoodGainForMiniGame;
        public int maxMoodGainForSelfTreatment;

        [Header("Hints (ms)")]
        public int clickOnMissionObjectiveHintAppearanceDelay;
        public int productAskedHintAppearanceDelay;
        public int restockHintAppearanceDelay;

        [Header("Tray and items (ms)")]
        public int lootToTrayTravelDuration;
        public Color trayItemUIPreviewColor = Color.white;
        public int trayItemUIremoveDuration;
        public int trayItemUImoveDownDuration;
        public Vector3 itemButtonScaleOnPressed = Vector3.one;

        [Header("Highlight")]
        public float materialHighlightEmission;
        public int materialHighlightFadeSpeed;
        public int materialHighlightOneBlinkDuration;
        public Color materialErrorBlinkColor = Color.red;
        public int materialErrorNumberOfBlinks;
        public int materialErrorOneBlinkDuration;

        [Header("Prefabs")]
        public GameObject shopPrefab;
        public MiniGameTopBar_UI minigameTopbar;
        public float challengeScoreSpeed;
        /// <summary>
        /// Order matters: GetPrefabForGesture returns the first entry that matches.
        /// </summary>
        [SerializeField] GesturePrefab[] gesturePrefabs = new GesturePrefab[0];

        [Header("Levels")]
        public GameDifficulty[] difficultyLevels = new GameDifficulty[0];
        public eCustomerCaller customerCaller;
        public int numberOfFreeLevels;

        [Header("Ads")]
        [LocalizedText] public string adsNetworkErrorTitle;
        [LocalizedText] public string adsNetworkErrorMessage;

        /// <summary>
        /// Linear in the combo: combo 3 with 50 checkoutComboPoints gives 150, and combo 0 gives 0.
        /// </summary>
        public int ScoreForCheckoutCombo(int combo) => checkoutComboPoints * combo;

        public int ScoreForGoldenStationaryCheckoutCombo(int goldenStreak) => goldenCheckoutComboPoints * goldenStreak;

        public int ScoreForServiceChainCombo(int chain) => serviceChainComboPoints * chain;

        /// <summary>
        /// The prefab of the first entry that serves one of the gesture's types, or null.
        /// </summary>
        public BaseGesture GetPrefabForGesture(GestureType gestureType) =>
            Array.Find(gesturePrefabs, p => (p.type & gestureType) != 0)?.prefabForType;

        /// <summary>
        /// Each call builds a new instance. For none, or any other value, it returns null, which
        /// callers have to handle.
        /// </summary>
        public ICustomerCaller GetCustomerCaller()
        {
            switch (customerCaller)
            {
                case eCustomerCaller.callAdditionalClient: return new CallAdditionalClient();
                case eCustomerCaller.surchargeCustomerCreator: return new SurchargeCustomerCreator();
                default: return null;
            }
        }
    }
}
