/*
 * A sound effect asset: a set of clip variants, each with its volume and pitch, of which one is picked at random for
 * every play; pitch may vary randomly around the variant's. It may loop, and may switch the mixer to its snapshot
 * while it plays.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

namespace ELRENOR
{
    public class SFX : ScriptableObject
    {
        [Serializable]
        public class Variant
        {
            public AudioClip clip;
            public float volume = 1f;
            public float pitch = 1f;
        }

        [SerializeField] Variant[] variants = new Variant[0];
        [SerializeField] float pitchVariation;
        [SerializeField] float panStereo;
        [SerializeField] bool loop;

        public bool overrideSnapshot;
        public AudioMixerSnapshot snapshot;
        public float transitionDuration;

        public int GetRandomSoundIndex() => variants.Length == 0 ? -1 : UnityEngine.Random.Range(0, variants.Length);

        Variant Get(int index) => index >= 0 && index < variants.Length ? variants[index] : null;

        public AudioClip GetAudioClip(int index) => Get(index)?.clip;

        public float GetVolume(int index) => Get(index)?.volume ?? 1f;

        public float GetPitch(int index) =>
            (Get(index)?.pitch ?? 1f) + (pitchVariation > 0f ? UnityEngine.Random.Range(-pitchVariation, pitchVariation) : 0f);

        public float GetPanStereo() => panStereo;

        public bool GetLoop() => loop;
    }
}
