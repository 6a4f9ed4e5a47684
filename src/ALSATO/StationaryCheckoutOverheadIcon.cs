/*
 * Overhead notebook for a customer waiting at a stationary checkout: clicking it reports that
 * customer, and it shows a golden or normal notebook depending on the customer's mood.
 */
using ELRENOR;
using TMPro;
using UnityEngine;

namespace ALSATO
{
    public class StationaryCheckoutOverheadIcon : ELRENORMono
    {
        [SerializeField] private UIPointable pointable;
        [SerializeField] private Animator animator;
        
        [Space]

        [SerializeField] private GameObject normalNotebook;
        [SerializeField] private GameObject goldenNotebook;

        Customer customer;

        public void Init(Customer p_customer, Canvas parentCanvas)
        {
            customer = p_customer;

            pointable.ActivateUIPointable(parentCanvas.transform.position, true);

            var isGold = p_customer.mood.IsGolden();

           
            normalNotebook.SetActive(!isGold);
            goldenNotebook.SetActive(isGold);
        }



        // Callback of the Pointable
        public void OnPointableClicked()
        {
            GameEventSystem.Events.stationaryCheckoutBalloonClicked.Invoke(customer);
        }

        /// <summary>
        /// Only triggers the Close animation; the object stays until Close is called.
        /// </summary>
        public void EmptyHearts()
        {
            animator.SetTrigger("Close");
        }

        public void Close()
        {
            // Destroys the icon one second later; the delay is resolved by method name, so
            // OnClosed must keep that name.
            Invoke("OnClosed", 1);
        }

        private void OnClosed()
        {
            Destroy(gameObject);
        }
    }
}
