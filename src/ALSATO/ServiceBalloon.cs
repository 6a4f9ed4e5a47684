/*
 * A balloon showing the service a customer (or an objective) asks for, with how many and how long a quick
 * service is still possible. Clicking it selects the customer.
 */
using System.Collections.Generic;
using ALSATO.Animations;
using ALSATO.LevelScheduling;
using ELRENOR;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ALSATO
{
    public class ServiceBalloon : Balloon
    {
        public Image quickServiceFiller;
        [SerializeField] TMP_Text countText;

        Service service;
        int startTime;

        public void Init(Service service, int count)
        {
            this.service = service;
            startTime = LevelScheduler.LevelTime;
            ChangeBalloonDisplayedSprite(service.GetBalloonSprite());
            if (countText)
            {
                countText.text = count > 1 ? "x" + count : "";
            }
        }

        void Update()
        {
            if (quickServiceFiller && quickServiceFiller.enabled && service)
            {
                quickServiceFiller.fillAmount = service.quickServiceTime > 0 && !Service.forbidQuickService
                    ? 1f - (LevelScheduler.LevelTime - startTime) / (float)service.quickServiceTime
                    : 0f;
            }
        }

        // Shows the sprite in place of the service when the service is one of those; a null sprite shows the
        // service again. A customer's balloon shows a copy of the service: its order holds the service itself.
        public void ReplaceWithFakeService(Sprite sprite, List<Service> services)
        {
            if (service)
            {
                Service asked = customer && customer.currentOrder != null ? customer.currentOrder.service : service;
                ChangeBalloonDisplayedSprite(sprite && services.Exists(s => s == asked) ? sprite : service.GetBalloonSprite());
            }
        }

        public void DisplayMistake()
        {
            Animator animator = GetComponent<Animator>();
            if (animator)
            {
                animator.SetTrigger(AnimatorIds.mistake);
            }
        }

        protected override void OnClicked()
        {
            if (customer)
            {
                GameEventSystem.Events.serviceBalloonClicked.Invoke(customer);
            }
        }
    }
}
