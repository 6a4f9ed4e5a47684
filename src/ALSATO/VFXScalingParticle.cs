/*
 * Pooled particle effect that plays on spawn, clears on despawn, and scales a transform uniformly
 * along a curve over its lifetime.
 */
using UnityEngine;
using UnityEngine.Events;
using ELRENOR;

namespace ALSATO
{
    public class VFXScalingParticle : AutoDespawnPoolableMono
    {
        [SerializeField] private AnimationCurve scaleCurve;
        [SerializeField] private Transform scaledTranform;
        [SerializeField] private UnityEvent onUnspawn;
        
        private bool isActive;

        private float timeElapsed;
        
        protected ParticleSystem particles;

        protected virtual void Awake()
        {
            particles = GetComponentInChildren<ParticleSystem>();
            // Stopped at creation so particles only play after OnSpawn.
            particles.Stop();
        }
        
        public override void OnSpawn()
        {
            timeElapsed = 0;
            isActive = true;

            particles.Play();
        }
        
        public override void OnDespawn()
        {
            isActive = false;
            // Clears live particles as well as stopping emission, so a reused instance starts
            // empty.
            particles.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
            
            onUnspawn?.Invoke();
        }

        protected virtual void Update()
        {
            if(!isActive)
                return;

            timeElapsed += Time.deltaTime;

            // timeToLive is divided by 1000 to turn milliseconds into seconds: with 2000, after
            // 0.5 s the curve is read at 0.25.
            var newScale = scaleCurve.Evaluate(timeElapsed / (timeToLive / 1000));
            scaledTranform.transform.localScale = new Vector3(newScale, newScale, newScale);
        }
        
        

    }
}
