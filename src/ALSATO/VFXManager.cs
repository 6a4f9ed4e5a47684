/*
 * Plays the visual effects: the named effects asked for by the vfx event, spawned from their pools at the
 * given transform, and particles flown along a curve to a point.
 */
using System;
using System.Collections.Generic;
using ELRENOR;
using ELRENOR.VFX;
using UnityEngine;

namespace ALSATO
{
    public class VFXManager : Singleton<VFXManager>
    {
        [Serializable]
        public class NamedVFX
        {
            public string name;
            public AutoDespawnPoolableMono prefab;
        }

        [SerializeField] List<NamedVFX> effects = new List<NamedVFX>();
        [Tooltip("Parent of the flying particles")]
        [SerializeField] Transform particlesLayer;

        void OnEnable()
        {
            GameEventSystem.Events.vfx.AddListener(OnVFX, this);
        }

        void OnDisable()
        {
            GameEventSystem.Events.vfx.RemoveListener(OnVFX, this);
        }

        void OnVFX(VFXPosition position)
        {
            NamedVFX effect = effects.Find(e => e.name == position.vfxName);
            if (effect == null || !position.transform)
            {
                Debug.LogWarning("No VFX named " + position.vfxName);
                return;
            }
            VFXPool.Spawn(effect.prefab, position.transform.position, transform);
        }

        // Flies a particle from start (a position on a screen canvas, in pixels) to end (a screen-plane position) in
        // movementSpeed milliseconds, the curve bent by scaleFactor, then raises onArrival and gives the particle back.
        public void PopScalingParticle(VFXScalingParticle particle, Vector2 startPosition, Vector2 endPosition, int movementSpeed, float scaleFactor, GameEvent onArrival)
        {
            Transform layer = particlesLayer ? particlesLayer : transform;
            Canvas canvas = layer.GetComponentInParent<Canvas>();
            Camera camera = PlaneProj.GetMainCamera();
            if (canvas && canvas.renderMode != RenderMode.WorldSpace && camera)
            {
                // The end is on the screen plane; a screen canvas counts in pixels.
                endPosition = camera.WorldToScreenPoint(endPosition);
            }
            else if (camera)
            {
                startPosition = camera.ScreenToWorldPoint(startPosition);
            }
            VFXScalingParticle instance = VFXPool.Spawn(particle, startPosition, layer);
            AutoSingleton<MoveTransformWithCMR>.Instance.MoveTransform(instance.transform, startPosition, endPosition, movementSpeed, scaleFactor, () =>
            {
                onArrival?.Invoke();
                instance.Despawn();
            });
        }
    }
}
