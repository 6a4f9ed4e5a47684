/*
 * Sells a one-time item for a price in one currency. Buy checks the player can afford it, stores a
 * purchased flag in player data, spends the currency and raises a currency-spent event.
 * HasBeenBought reads the same flag back.
 */
using System;
using UnityEngine;

namespace ELRENOR
{
    public class Buyable : ScriptableObject
    {
        [Serializable]
        public class CurrencyEvent : GameEvent<Currency.eCurrency> { }

        public Currency.eCurrency currency;
        public int price;

        public bool CanBuy()
        {
            return Currency.GetAvailableAmount(currency) >= price;
        }

        public void Buy()
        {
            if (!CanBuy())
            {
                Debug.LogWarning("You are trying to buy a buyable you can't buy");
                return;
            }

            // The flag key is built from the asset's name, so two Buyables with the same name
            // share one purchase record.
            PlayerData.SaveInt(name+"_purchased",1);
            Currency.Spend(currency, price);
            GameEventSystem.Events.OnCurrencySpent.Invoke(currency);
        }

        public virtual bool HasBeenBought()
        {
            return PlayerData.LoadInt(name + "_purchased", 0) == 1;
        }
    }
}
