/*
 * UI effect that tweens a rect to a target position and raises a game event on arrival; Init must
 * set the target and event before Move is called.
 */
using UnityEngine;
using DG.Tweening;
using ELRENOR;

namespace ALSATO
{
    public class VFXMovingUI : VFXUI
    {
        [SerializeField] private RectTransform movingRectTransform;
        [SerializeField] private float duration = 1.5f;
        [SerializeField] private Ease ease;

        [SerializeField] private AnimationCurve easeCurve;

        private Vector3 from;
        private Vector3 to;
        private GameEvent eventToSend;
        private Tween moveTween;

        public void Init(Vector3 _from, Vector3 _to, GameEvent _eventToSend)
        {
            from = _from;
            to = _to;
            eventToSend = _eventToSend;
        }

        public void Move()
        {
            // The Animator is turned off so it cannot drive the rect while the tween runs.
            GetComponent<Animator>().enabled = false;
            
            movingRectTransform.DOScale(1, duration);
            moveTween = movingRectTransform.DOMove(to, duration).SetEase(easeCurve);
            moveTween.onComplete += () =>
            {
                eventToSend?.Invoke();
                // The image is hidden on arrival, after the event is raised.
                movingRectTransform.GetComponent<UnityEngine.UI.Image>().enabled = false;
            };
        }
    }
}
