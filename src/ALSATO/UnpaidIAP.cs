// Stand-in for the store's billing behind IAPManager: no store is reachable here, so nothing is ever bought. The
// game stays locked past the free levels (GameParameters.numberOfFreeLevels) and the paywall closes at once, answering
// that nothing was bought; the paywalls asked for are counted.
using System;
using ELRENOR;

namespace ALSATO
{
    public class UnpaidIAP : IAPManager.IAPSDK
    {
        public static int PaywallsShown { get; private set; }

        public override bool IsGameUnlocked => false;
        public override int NumberOfFreeLevels => ScriptableObjectSingleton<GameParameters>.Instance.numberOfFreeLevels;
        public override bool IsPremium => false;

        public override void ShowPaywall(Action<bool> onCloseAction)
        {
            PaywallsShown++;
            onCloseAction(false);
        }

        public override void RestorePurchase()
        {
        }
    }
}
