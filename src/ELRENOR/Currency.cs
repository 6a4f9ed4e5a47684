/*
 * The player's coins and diamonds, saved in the current profile. Earning and spending raise OnCurrencyChange (and
 * diamondsCountChanged for diamonds); spending more than is available fails and changes nothing.
 */
using ALSATO;
using UnityEngine;

namespace ELRENOR
{
    public static class Currency
    {
        public enum eCurrency { coin, diamond }

        /// <summary>
        /// Each currency has its own player-data key. Any value other than coin maps to the diamond
        /// key.
        /// </summary>
        static string Key(eCurrency currency) =>
            currency == eCurrency.coin ? ALSATOPlayerData.playerMoneyKeyName : ALSATOPlayerData.playerDiamondsKeyName;

        public static int GetAvailableAmount(eCurrency currency) => PlayerData.LoadInt(Key(currency), 0);

        public static void Earn(eCurrency currency, int amount)
        {
            SetAmount(currency, GetAvailableAmount(currency) + amount);
        }

        public static bool Spend(eCurrency currency, int amount)
        {
            // Negative amounts are refused, so Spend can only lower the balance. With 5 coins
            // available, Spend(coin, 7) logs a warning and returns false, and nothing is saved.
            if (amount < 0 || amount > GetAvailableAmount(currency))
            {
                Debug.LogWarning("Cannot spend " + amount + " " + currency + ", only " + GetAvailableAmount(currency) + " available");
                return false;
            }
            SetAmount(currency, GetAvailableAmount(currency) - amount);
            return true;
        }

        static void SetAmount(eCurrency currency, int amount)
        {
            PlayerData.SaveInt(Key(currency), amount);
            // The events fire after the save, so listeners that read GetAvailableAmount see the
            // new amount. OnCurrencyChange fires for both currencies; only a diamond change also
            // raises diamondsCountChanged.
            GameEventSystem.Events.OnCurrencyChange.Invoke(currency);
            if (currency == eCurrency.diamond)
            {
                GameEventSystem.Events.diamondsCountChanged.Invoke();
            }
        }
    }
}
