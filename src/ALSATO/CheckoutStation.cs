/*
 * The till. A customer whose orders are all served joins its queue and waits where it is; each work of the hero at
 * the till (sent by a click on it or on a checkout balloon) checks out the first customer of the queue, who pays
 * with its hearts and leaves.
 */
using System.Collections.Generic;
using ELRENOR;

namespace ALSATO
{
    public class CheckoutStation : Station
    {
        public static CheckoutStation Instance { get; private set; }

        readonly List<Customer> queue = new List<Customer>();

        protected override void OnEnable()
        {
            base.OnEnable();
            Instance = this;
            GameEventSystem.Events.stationBalloonClicked.AddListener(OnStationBalloonClicked, this);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            queue.Clear();
            if (Instance == this)
            {
                Instance = null;
            }
        }

        public void AddCustomerToQueue(Customer customer)
        {
            if (!queue.Contains(customer))
            {
                queue.Add(customer);
            }
        }

        public void RemoveCustomerFromQueue(Customer customer) => queue.Remove(customer);

        // The checkout balloon of a waiting customer stands for the till.
        void OnStationBalloonClicked(Customer customer)
        {
            if (queue.Contains(customer))
            {
                OnClicked();
            }
        }

        public override bool CanHeroWorkOnButton(Hero hero) => hero && isActiveAndEnabled && queue.Count > 0;

        protected override void OnWorkFinished(GameButton button)
        {
            if (button != this || queue.Count == 0)
            {
                return;
            }
            Customer customer = queue[0];
            queue.RemoveAt(0);
            customer.CheckOut();
        }
    }
}
