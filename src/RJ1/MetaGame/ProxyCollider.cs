/*
 * Lets child colliders act as touch and drag surfaces for the nearest parent Ring: each one
 * registers its GameObject with the Ring when enabled and passes every pointer down, drag, up and
 * enter event straight on to it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace RJ1.MetaGame
{
    public class ProxyCollider : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler, IPointerEnterHandler
    {
        private Ring myRing;
        void OnEnable()
        {
            myRing = GetComponentInParent<Ring>();
            myRing.RegisterCollider( this.gameObject );
        }

        public void OnPointerDown(PointerEventData eventData) { myRing.OnPointerDown(eventData); }
        public void OnDrag(PointerEventData eventData) { myRing.OnDrag(eventData); }
        public void OnPointerUp(PointerEventData eventData) { myRing.OnPointerUp(eventData); }
        public void OnPointerEnter(PointerEventData eventData) { myRing.OnPointerEnter(eventData); }
    }
}
