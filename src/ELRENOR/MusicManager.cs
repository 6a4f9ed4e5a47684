/*
 * Plays one music at a time on its AudioSource, routed to the music mixer group. A change of music fades the current
 * one out and the new one in (in real time, so pauses do not stop fades); FadeIn keeps a music that already plays.
 * LowPassMusic muffles the music through the mixer's low-pass parameter until the next music starts.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;

namespace ELRENOR
{
    public class MusicManager : Singleton<MusicManager>
    {
        public const int NoLowPass = 22000;

        [SerializeField] AudioSource source;
        [SerializeField] AudioMixerGroup musicMixerGroup;
        [SerializeField] string lowPassParameter = "MusicLowPass";
        [SerializeField] float fadeDuration = 1f;

        public Music Current { get; private set; }
        public int LowPassCutoff { get; private set; } = NoLowPass;

        AudioSource Source
        {
            get
            {
                if (!source)
                {
                    source = gameObject.AddComponent<AudioSource>();
                    source.playOnAwake = false;
                    source.outputAudioMixerGroup = musicMixerGroup;
                }
                return source;
            }
        }

        public void FadeIn(Music music)
        {
            if (music != Current || !Source.isPlaying)
            {
                Play(music, true);
            }
        }

        public void Play(Music music, bool fade)
        {
            Current = music;
            LowPassMusic(NoLowPass);
            StopAllCoroutines();
            StartCoroutine(Switch(music, fade));
        }

        public void Stop(bool fade)
        {
            Current = null;
            StopAllCoroutines();
            StartCoroutine(Switch(null, fade));
        }

        public void LowPassMusic(int cutoffFrequency)
        {
            LowPassCutoff = cutoffFrequency;
            if (musicMixerGroup && musicMixerGroup.audioMixer)
            {
                musicMixerGroup.audioMixer.SetFloat(lowPassParameter, cutoffFrequency);
            }
        }

        IEnumerator Switch(Music music, bool fade)
        {
            if (fade && Source.isPlaying)
            {
                yield return FadeVolume(0f);
            }
            Source.Stop();
            if (!music)
            {
                yield break;
            }
            Source.clip = music.clip;
            Source.loop = music.loop;
            Source.volume = fade ? 0f : music.volume;
            Source.Play();
            Debug.Log("Music started: " + music.clip.name);
            if (fade)
            {
                yield return FadeVolume(music.volume);
            }
        }

        IEnumerator FadeVolume(float to)
        {
            float from = Source.volume;
            for (float t = 0f; t < fadeDuration; t += Time.unscaledDeltaTime)
            {
                Source.volume = Mathf.Lerp(from, to, t / fadeDuration);
                yield return null;
            }
            Source.volume = to;
        }
    }
}
