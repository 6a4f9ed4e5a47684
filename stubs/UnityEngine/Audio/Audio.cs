// Stand-in for UnityEngine.AudioSource, AudioClip and AudioListener: a source "plays" a placeholder clip for the
// clip's length (scaled by pitch, on unscaled time, repeating when looped); nothing is heard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object, IPlaceholder
    {
        [SerializeField]
        internal float m_Length = 1f;

        public float length => m_Length;

        void IPlaceholder.SetLength(float length) => m_Length = length;
    }

    public sealed class AudioListener : Behaviour
    {
        static AudioListener()
        {
            Player.ResetHooks += () =>
            {
                volume = 1f;
                pause = false;
            };
        }

        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public sealed class AudioSource : Behaviour
    {
        static readonly LiveSet<AudioSource> live = new LiveSet<AudioSource>(s => s.Step(Time.unscaledDeltaTime));

        [SerializeField]
        internal AudioClip m_Clip;
        [SerializeField]
        internal Audio.AudioMixerGroup m_OutputAudioMixerGroup;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        public float volume = 1f;
        public float pitch = 1f;
        public float panStereo;
        public float spatialBlend;
        public int priority = 128;

        bool playing, pausedFlag;
        float position;
        readonly List<float> shots = new List<float>();

        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get => m_OutputAudioMixerGroup; set => m_OutputAudioMixerGroup = value; }
        public bool isPlaying => playing && !pausedFlag || shots.Count > 0;
        public float time { get => position; set => position = value; }

        public void Play()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            playing = m_Clip != null;
            pausedFlag = false;
            position = 0f;
        }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        /// <summary>
        /// volumeScale is ignored in this stub, which only counts down how long each shot lasts; in
        /// Unity it scales the volume of that shot.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip != null && isActiveAndEnabled)
            {
                shots.Add(clip.length);
            }
        }

        public void Stop()
        {
            playing = pausedFlag = false;
            position = 0f;
            shots.Clear();
        }

        public void Pause() => pausedFlag = playing;
        public void UnPause() => pausedFlag = false;

        void OnEnable()
        {
            live.Add(this);
            if (playOnAwake && m_Clip != null)
            {
                Play();
            }
        }

        void OnDisable()
        {
            live.Remove(this);
            Stop();
        }

        void Step(float dt)
        {
            if (AudioListener.pause)
            {
                return;
            }
            float step = dt * Math.Abs(pitch);
            for (int i = shots.Count - 1; i >= 0; i--)
            {
                if ((shots[i] -= step) <= 0f)
                {
                    shots.RemoveAt(i);
                }
            }
            if (!playing || pausedFlag)
            {
                return;
            }
            if (m_Clip == null)
            {
                Stop();
                return;
            }
            position += step;
            if (position >= m_Clip.length)
            {
                if (loop && m_Clip.length > 0f)
                {
                    position %= m_Clip.length;
                }
                else
                {
                    playing = false;
                    position = 0f;
                }
            }
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        [SerializeField]
        internal AudioMixer m_AudioMixer;

        public AudioMixer audioMixer => m_AudioMixer;
    }

    public class AudioMixerSnapshot : Object
    {
        [SerializeField]
        internal AudioMixer m_AudioMixer;

        public AudioMixer audioMixer => m_AudioMixer;

        /// <summary>
        /// In this stub the snapshot becomes active at once and timeToReach is ignored; Unity
        /// blends towards it over that many seconds.
        /// </summary>
        public void TransitionTo(float timeToReach)
        {
            if (m_AudioMixer != null)
            {
                m_AudioMixer.activeSnapshot = this;
            }
        }
    }

    /// <summary>JSON form: { "$type": "UnityEngine.Audio.AudioMixer", "groups": ["Master", "Master/SFX"],
    /// "snapshots": ["Snapshot"], "parameters": { "SFXVolume": 0 } }.</summary>
    public class AudioMixer : Object, IJsonAsset
    {
        readonly Dictionary<string, float> initial = new Dictionary<string, float>();
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        readonly List<(string path, AudioMixerGroup group)> groups = new List<(string, AudioMixerGroup)>();
        readonly List<AudioMixerSnapshot> snapshots = new List<AudioMixerSnapshot>();
        internal AudioMixerSnapshot activeSnapshot;

        /// <summary>
        /// This stub stores any name and always returns true, unlike Unity, which returns false
        /// when the name is not an exposed parameter of the mixer.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value) || initial.TryGetValue(name, out value);

        public bool ClearFloat(string name) => values.Remove(name) || initial.ContainsKey(name);

        public AudioMixerSnapshot FindSnapshot(string name) => snapshots.Find(s => s.name == name);

        public AudioMixerGroup[] FindMatchingGroups(string subPath) =>
            groups.FindAll(g => string.IsNullOrEmpty(subPath) || g.path.Contains(subPath)).ConvertAll(g => g.group).ToArray();

        /// <summary>
        /// In this stub only the snapshot with the largest weight becomes active, and at once;
        /// Unity blends all the given snapshots by their weights over timeToReach.
        /// </summary>
        public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach)
        {
            int best = 0;
            for (int i = 1; i < snapshots.Length; i++)
            {
                best = weights[i] > weights[best] ? i : best;
            }
            activeSnapshot = snapshots.Length == 0 ? activeSnapshot : snapshots[best];
        }

        void IJsonAsset.Read(System.Text.Json.JsonElement json, AssetReader reader)
        {
            if (json.TryGetProperty("groups", out var gs))
            {
                foreach (var g in gs.EnumerateArray())
                {
                    string path = g.GetString();
                    groups.Add((path, new AudioMixerGroup { m_Name = path.Substring(path.LastIndexOf('/') + 1), m_AudioMixer = this }));
                }
            }
            if (json.TryGetProperty("snapshots", out var ss))
            {
                foreach (var s in ss.EnumerateArray())
                {
                    snapshots.Add(new AudioMixerSnapshot { m_Name = s.GetString(), m_AudioMixer = this });
                }
            }
            activeSnapshot = snapshots.Count > 0 ? snapshots[0] : null;
            if (json.TryGetProperty("parameters", out var ps))
            {
                foreach (var p in ps.EnumerateObject())
                {
                    initial[p.Name] = p.Value.GetSingle();
                }
            }
        }
    }
}
