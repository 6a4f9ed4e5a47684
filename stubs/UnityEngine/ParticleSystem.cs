// Stand-in for UnityEngine.ParticleSystem: Play and Stop (with its children) keep the playing state; a system that
// does not loop stops by itself after its duration of game time. Nothing is emitted or drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    public class ParticleSystem : Component
    {
        [SerializeField]
        internal float m_Duration = 5f;
        [SerializeField]
        internal bool m_Loop = true;
        float time;
        bool playing;

        static readonly List<ParticleSystem> running = new List<ParticleSystem>();

        static ParticleSystem()
        {
            Player.Systems += Step;
            Player.ResetHooks += running.Clear;
        }

        public bool isPlaying => playing;

        public void Play() => Play(true);

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem p in withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this })
            {
                p.time = 0f;
                p.playing = true;
                if (!running.Contains(p))
                {
                    running.Add(p);
                }
            }
        }

        public void Stop() => Stop(true);

        /// <summary>
        /// stopBehavior is ignored: no particles exist here, so StopEmittingAndClear and
        /// StopEmitting act alike, while in Unity StopEmitting leaves live particles until they
        /// die.
        /// </summary>
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (ParticleSystem p in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this })
            {
                p.playing = false;
                running.Remove(p);
            }
        }

        static void Step()
        {
            foreach (ParticleSystem p in running.ToArray())
            {
                p.time += Time.deltaTime;
                if (p.destroyed || !p.m_Loop && p.time >= p.m_Duration)
                {
                    p.playing = false;
                    running.Remove(p);
                }
            }
        }
    }
}
