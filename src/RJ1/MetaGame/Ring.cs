/*
 * The ring of the god symbols on the temple screen. It turns around its own z axis: dragged by the
 * pointer through its proxy colliders, turned to a god when one is inspected, and spun to the god
 * of a newly won perk (some full turns, then that god stops at the selection angle, lit by god
 * rays). Angles are in degrees in the ring's plane; a symbol at centerAngle sits at
 * centerAngle + the ring's angle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using ELRENOR;
using UnityEngine;
using UnityEngine.EventSystems;
using Random = UnityEngine.Random;

namespace RJ1.MetaGame
{
    internal class Ring : ELRENORMono
    {
        [SerializeField] private float selectionAngle = 90f;
        [SerializeField] private float rotateToDuration = 0.6f;
        [SerializeField] private GameObject godRays;
        [SerializeField] private ParticleSystem artefactArrivedFx;

        private MetaGameController controller;
        /// <summary>
        /// Filled by InitWith from the children, inactive ones included; empty until then.
        /// </summary>
        private GodSymbol[] symbols = new GodSymbol[0];
        private readonly List<GameObject> colliders = new List<GameObject>();
        /// <summary>
        /// Captured on the first InitWith only, so later InitWith calls don't stack the current
        /// turn onto it; Angle is applied on top of this rotation.
        /// </summary>
        private Quaternion restRotation;
        private bool restRotationSet;
        private float angle;
        private Tween rotation;
        private bool dragging;
        private float pointerAngle;

        /// <summary>
        /// Setting Angle rotates the transform about its local z from the rest rotation; the value
        /// is not wrapped and can grow past 360 after spins.
        /// </summary>
        private float Angle
        {
            get => angle;
            set
            {
                angle = value;
                transformCached.localRotation = restRotation * Quaternion.Euler(0f, 0f, angle);
            }
        }

        public void InitWith(MetaGameController metaGameController)
        {
            controller = metaGameController;
            if (!restRotationSet)
            {
                restRotation = transformCached.localRotation;
                restRotationSet = true;
            }
            symbols = GetComponentsInChildren<GodSymbol>(true);
            foreach (var symbol in symbols)
            {
                symbol.InitWith(controller);
            }
            HideGodRays();
        }

        /// <summary>
        /// Degrees from the ring's local x axis to the point projected into the ring's plane,
        /// between -180 and 180.
        /// </summary>
        public float ComputePositionAngle(Vector3 worldPosition)
        {
            var local = transformCached.InverseTransformPoint(worldPosition);
            return Mathf.Atan2(local.y, local.x) * Mathf.Rad2Deg;
        }

        /// <summary>
        /// Duplicates are ignored; SetTouchable switches the colliders on these objects.
        /// </summary>
        public void RegisterCollider(GameObject proxy)
        {
            if (!colliders.Contains(proxy))
            {
                colliders.Add(proxy);
            }
        }

        public void OnArtefactArrived()
        {
            if (artefactArrivedFx)
            {
                artefactArrivedFx.Play();
            }
        }

        public void WantToRotateTo(GodSymbol symbol, TweenCallback onDone)
        {
            // DeltaAngle takes the short way round: with angle 350, selectionAngle 90 and
            // centerAngle 0, DeltaAngle(350, 90) is 100, so the ring turns forward to 450 rather
            // than back by 260.
            Turn(angle + Mathf.DeltaAngle(angle, selectionAngle - symbol.centerAngle), rotateToDuration).OnComplete(onDone);
        }

        public void ActivatePerk(GodPerk perk, Action onDone)
        {
            var symbol = symbols.FirstOrDefault(s => s.Perk == perk);
            // A perk with no symbol on the ring still calls onDone at once, so the caller's
            // sequence goes on.
            if (!symbol)
            {
                onDone();
                return;
            }
            HideGodRays();
            SetTouchable(false);
            // Forward distance to the god, wrapped to 0..360: selection 90, centerAngle 30 and
            // angle 100 give Repeat(-40, 360) = 320, and the symbol ends at 30 + 420 = 450, which
            // is 90.
            float toGod = Mathf.Repeat(selectionAngle - symbol.centerAngle - angle, 360f);
            float duration = Random.Range(controller.rotationDuration.min, controller.rotationDuration.max);
            // Always turns forward, by the full turns of numberOfTurns plus the wrapped remainder.
            var spin = Turn(angle + 360f * controller.numberOfTurns.Value + toGod, duration);
            var ease = controller.GetRotationEase();
            // With no ease from the controller, the tween keeps DOTween's default.
            if (ease != null)
            {
                spin.SetEase(ease);
            }
            spin.OnComplete(() =>
            {
                SetTouchable(true);
                if (godRays)
                {
                    // The rays go to the symbol's fxTransform when it is set, and to the symbol
                    // itself otherwise.
                    godRays.transform.position = symbol.fxTransform ? symbol.fxTransform.position : symbol.transform.position;
                    godRays.SetActive(true);
                }
                onDone();
            });
        }

        public void HideGodRays()
        {
            if (godRays)
            {
                godRays.SetActive(false);
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // Grabbing the ring kills any running turn, so the drag and a tween don't both write
            // Angle.
            rotation?.Kill();
            dragging = true;
            pointerAngle = PointerAngle(eventData.position);
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!dragging)
            {
                return;
            }
            float current = PointerAngle(eventData.position);
            // DeltaAngle keeps each step between -180 and 180, so crossing the seam where Atan2
            // jumps from 180 to -180 doesn't spin the ring a full turn.
            Angle += Mathf.DeltaAngle(pointerAngle, current);
            pointerAngle = current;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            dragging = false;
        }

        // A pointer held down that slides onto the ring starts turning it from there.
        public void OnPointerEnter(PointerEventData eventData)
        {
            if (!dragging && Input.GetMouseButton(0))
            {
                OnPointerDown(eventData);
            }
        }

        private Tween Turn(float target, float duration)
        {
            rotation?.Kill();
            // Tweens through the Angle property so the transform follows each frame; killing the
            // previous tween first keeps a single turn running.
            rotation = DOTween.To(() => Angle, a => Angle = a, target, duration);
            return rotation;
        }

        // The angle of a screen point around the ring's centre on screen.
        private float PointerAngle(Vector2 screenPosition)
        {
            var cam = Camera.main;
            // With no main camera, the ring's world position is taken as the screen point of its
            // centre.
            Vector2 centre = cam ? (Vector2)cam.WorldToScreenPoint(transformCached.position) : (Vector2)transformCached.position;
            var d = screenPosition - centre;
            return Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg;
        }

        // No drag while the ring spins for a perk.
        private void SetTouchable(bool touchable)
        {
            foreach (var proxy in colliders)
            {
                // Proxies destroyed since they were registered are skipped.
                if (!proxy)
                {
                    continue;
                }
                // Both 3D and 2D colliders are switched, whichever kind the proxy carries.
                foreach (var c in proxy.GetComponents<Collider>())
                {
                    c.enabled = touchable;
                }
                foreach (var c in proxy.GetComponents<Collider2D>())
                {
                    c.enabled = touchable;
                }
            }
        }
    }
}
