/*
 * Press feedback of a button: while it is pressed (and enabled) the button shrinks to pressedScale; releasing it
 * restores its size and plays its click sound.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;

namespace ELRENOR
{
    public class GenericButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField] protected float pressedScale = 0.9f;
        [SerializeField] protected SFX clickSFX;
        [SerializeField] protected AudioMixerGroup audioMixerGroup;

        /// <summary>
        /// The scale is taken at each press rather than once, so release restores whatever size the
        /// button had just before it was pressed.
        /// </summary>
        Vector3 releasedScale;
        bool pressed;

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            // A second press while one is held is ignored. Otherwise releasedScale would capture
            // the already shrunk scale, and the button would keep shrinking.
            if (!enabled || pressed)
            {
                return;
            }
            pressed = true;
            releasedScale = transform.localScale;
            transform.localScale = releasedScale * pressedScale;
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (!pressed)
            {
                return;
            }
            Release();
            // The click sound plays only on a release that ends an accepted press, and only while
            // the component is enabled.
            if (enabled && clickSFX)
            {
                SFXSingletonPlayer.StaticPlay(clickSFX, audioMixerGroup);
            }
        }

        /// <summary>
        /// Disabling the component mid-press restores the size silently and clears pressed.
        /// </summary>
        protected virtual void OnDisable()
        {
            if (pressed)
            {
                Release();
            }
        }

        void Release()
        {
            pressed = false;
            transform.localScale = releasedScale;
        }
    }
}
