/*
 * A balloon shown above a character or a station, in a world-space canvas made by the BalloonManager. A
 * plain balloon over a customer shows the station asked for; clicking it selects that customer.
 */
using System;
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;

namespace ALSATO
{
    public class Balloon : ELRENORMono
    {
        public enum zPositionEnum
        {
            onCamera,
            overCharacter
        }

        public zPositionEnum zPosition;
        public Pointable pointable;
        [SerializeField] protected Image icon;

        // The customer the balloon speaks for, and the object the manager made to hold it.
        [NonSerialized] public Customer customer;
        [NonSerialized] public GameObject root;

        Canvas canvas;

        public Canvas parentCanvas => canvas ? canvas : (canvas = GetComponentInParent<Canvas>());

        protected virtual void Awake()
        {
            if (pointable)
            {
                pointable.OnPointerClicked.AddListener(OnClicked);
            }
        }

        protected virtual void OnClicked()
        {
            if (customer)
            {
                GameEventSystem.Events.stationBalloonClicked.Invoke(customer);
            }
        }

        public void ChangeBalloonDisplayedSprite(Sprite sprite)
        {
            if (icon)
            {
                icon.sprite = sprite;
            }
        }

        public virtual void Close()
        {
            Destroy(root ? root : gameObject);
        }
    }
}
