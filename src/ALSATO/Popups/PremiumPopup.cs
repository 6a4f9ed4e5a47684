/*
 * The offer of the full game (PopupList.premiumPopup): its button shows the store's paywall through IAPManager, and
 * the popup closes when the paywall does.
 */
using ELRENOR;

namespace ALSATO.Popups
{
    public class PremiumPopup : PopupBaseWindow
    {
        public void ShowPaywall()
        {
            IAPManager.ShowPaywall(canceled => Close());
        }
    }
}
