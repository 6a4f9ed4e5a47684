/*
 * A button that brings an extra customer in at once, as many times as it has charges (a perk gives them): a click
 * spends one and creates a customer with a random order of the shift's schedule; without a charge the click only
 * raises createCustomerEmptyClick. The level may hide it (hideCreateCustomerButton).
 */
using System.Collections.Generic;
using ALSATO.LevelScheduling;
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;

namespace ALSATO
{
    public class CreateCustomer_UI : MonoBehaviour
    {
        public int chargeCount;
        [SerializeField] Button button;

        void OnEnable()
        {
            if (button)
            {
                button.onClick.AddListener(OnClicked);
            }
            GameEventSystem.Events.hideCreateCustomerButton.AddListener(() => gameObject.SetActive(false), this);
        }

        void OnDisable()
        {
            if (button)
            {
                button.onClick.RemoveListener(OnClicked);
            }
            GameEventSystem.UnregisterFromAllEvents(this);
        }

        void OnClicked()
        {
            CustomerLevel level = LevelScheduler.Exists() ? LevelScheduler.Instance.CurrentLevel as CustomerLevel : null;
            List<CustomerParameters> orders = level ? level.CustomerOrderList.FindAll(order => !order.IsPersistant()) : new List<CustomerParameters>();
            if (chargeCount <= 0 || orders.Count == 0)
            {
                GameEventSystem.Events.createCustomerEmptyClick.Invoke();
                return;
            }
            chargeCount--;
            GameEventSystem.Events.createCustomer.Invoke(orders[Random.Range(0, orders.Count)]);
        }
    }
}
