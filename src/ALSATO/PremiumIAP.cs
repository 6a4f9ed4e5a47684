using System;

namespace ALSATO
{
    // Keep a simple class to controll IAP features.
    // Bypass all IAP complexity if needed while keeping code simplicity
    internal class PremiumIAP : IAPManager.IAPSDK
    {
        public override bool IsGameUnlocked => true;
        public override int NumberOfFreeLevels => int.MaxValue;
        public override bool IsPremium => true;
        public override void ShowPaywall(Action<bool> onCloseAction) => onCloseAction(true);
        public override void RestorePurchase() { }
    }
}
