/*
 * Plays clips for the sound-effect players: each play takes an idle AudioSource of its pool (child objects) or adds
 * one, routed to the given mixer group. It reads the global SFX volume from the mixer and switches snapshots for
 * sounds that take the focus.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace ELRENOR
{
    public class AudioManager : Singleton<AudioManager>
    {
        [SerializeField] AudioMixer mixer;
        [SerializeField] string sfxVolumeParameter = "SFXVolume";
        [SerializeField] AudioMixerGroup focusMixerGroup;
        [SerializeField] AudioMixerSnapshot defaultSnapshot;

        public AudioSource Play(AudioClip clip, AudioMixerGroup audioMixerGroup)
        {
            AudioSource source = null;
            foreach (AudioSource s in GetComponentsInChildren<AudioSource>())
            {
                if (!s.isPlaying)
                {
                    source = s;
                    break;
                }
            }
            if (source == null)
            {
                source = new GameObject("AudioSource").AddComponent<AudioSource>();
                source.playOnAwake = false;
                source.transform.SetParent(transform, false);
            }
            source.clip = clip;
            source.outputAudioMixerGroup = audioMixerGroup;
            source.Play();
            return source;
        }

        public void Stop(AudioSource audioSource)
        {
            if (audioSource)
            {
                audioSource.Stop();
            }
        }

        /// <summary>
        /// In decibels; 0 when the mixer has no such parameter.
        /// </summary>
        public float GetGlobalSFXVolume() => mixer && mixer.GetFloat(sfxVolumeParameter, out float volume) ? volume : 0f;

        public AudioMixerGroup GetFocusMixerGroup() => focusMixerGroup;

        public void ApplySnapshot(AudioMixerSnapshot snapshot, float transitionDuration)
        {
            if (snapshot)
            {
                snapshot.TransitionTo(transitionDuration);
            }
        }

        public void ResetSnapshot(float transitionDuration) => ApplySnapshot(defaultSnapshot, transitionDuration);
    }
}
