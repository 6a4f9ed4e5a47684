/*
 * The game's purchase checks, answered by the store SDK in use: whether the whole game is unlocked, how many levels
 * are free, and the paywall, which raises OnPaywallShowed and, once closed, OnPaywallClosed, then tells the caller
 * whether something was bought.
 */
using System;
using ELRENOR;

namespace ALSATO
{
    public static class IAPManager
    {
        public abstract class IAPSDK
        {
            public abstract bool IsGameUnlocked { get; }
            public abstract int NumberOfFreeLevels { get; }
            public abstract bool IsPremium { get; }
            public abstract void ShowPaywall(Action<bool> onCloseAction);
            public abstract void RestorePurchase();
        }

        static IAPSDK sdk;

        static IAPSDK SDK => sdk ?? (sdk = new UnpaidIAP());

        public static bool IsGameUnlocked => SDK.IsGameUnlocked;

        public static int NumberOfFreeLevels => SDK.NumberOfFreeLevels;

        public static bool IsLevelFree(Level level) => IsGameUnlocked || level != null && level.levelNumber <= NumberOfFreeLevels;

        public static void ShowPaywall(Action<bool> onPaywallCanceled)
        {
            GameEventSystem.Events.OnPaywallShowed.Invoke();
            SDK.ShowPaywall(bought =>
            {
                GameEventSystem.Events.OnPaywallClosed.Invoke();
                onPaywallCanceled?.Invoke(bought);
            });
        }
    }
}
