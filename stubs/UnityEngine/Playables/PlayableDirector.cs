// Stand-in for UnityEngine.Playables.PlayableDirector: plays its asset's clips on game time, creating each clip's
// playable through its asset and calling its behaviour as the clip starts, runs and ends; stops after the duration.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Timeline;

namespace UnityEngine.Playables
{
    public class PlayableDirector : Behaviour
    {
        static readonly LiveSet<PlayableDirector> live = new LiveSet<PlayableDirector>(d => d.Tick());

        [SerializeField]
        internal PlayableAsset m_PlayableAsset;
        [SerializeField]
        internal bool m_PlayOnAwake = true;
        [SerializeField]
        internal DirectorWrapMode m_ExtrapolationMode = DirectorWrapMode.None;
        [SerializeField]
        internal DirectorUpdateMode m_TimeUpdateMode = DirectorUpdateMode.GameTime;
        [SerializeField]
        internal double m_InitialTime;

        sealed class Run
        {
            internal TimelineClip clip;
            internal Playable playable;
            internal bool active;
        }

        double m_Time;
        PlayState m_State = PlayState.Paused;
        GraphData graph;
        List<Run> runs = new List<Run>();

        public event Action<PlayableDirector> played;
        public event Action<PlayableDirector> paused;
        public event Action<PlayableDirector> stopped;

        public PlayableAsset playableAsset
        {
            get => m_PlayableAsset;
            set
            {
                DestroyGraph();
                m_State = PlayState.Paused;
                m_PlayableAsset = value;
            }
        }

        public PlayState state => m_State;
        public double time { get => m_Time; set => m_Time = value; }
        public double duration => m_PlayableAsset == null ? 0d : m_PlayableAsset.duration;
        public double initialTime { get => m_InitialTime; set => m_InitialTime = value; }
        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }
        public DirectorWrapMode extrapolationMode { get => m_ExtrapolationMode; set => m_ExtrapolationMode = value; }
        public DirectorUpdateMode timeUpdateMode { get => m_TimeUpdateMode; set => m_TimeUpdateMode = value; }

        public void Play(PlayableAsset asset)
        {
            playableAsset = asset;
            Play();
        }

        public void Play()
        {
            if (m_PlayableAsset == null || m_State == PlayState.Playing)
            {
                return;
            }
            if (graph == null)
            {
                BuildGraph();
            }
            m_State = PlayState.Playing;
            played?.Invoke(this);
        }

        public void Resume() => Play();

        public void Pause()
        {
            if (m_State != PlayState.Playing)
            {
                return;
            }
            m_State = PlayState.Paused;
            foreach (Run r in runs.Where(r => r.active).ToList())
            {
                r.active = false;
                Of(r)?.OnBehaviourPause(r.playable, new FrameData { weight = 1f });
            }
            paused?.Invoke(this);
        }

        public void Stop()
        {
            bool had = graph != null;
            DestroyGraph();
            m_State = PlayState.Paused;
            m_Time = m_InitialTime;
            if (had)
            {
                stopped?.Invoke(this);
            }
        }

        /// <summary>Evaluates the clips at the current time without advancing it.</summary>
        public void Evaluate()
        {
            if (graph == null && m_PlayableAsset != null)
            {
                BuildGraph();
            }
            Process(m_Time, m_Time, 0f);
        }

        void OnEnable()
        {
            live.Add(this);
            if (m_PlayOnAwake && m_PlayableAsset != null)
            {
                Play();
            }
        }

        void OnDisable()
        {
            live.Remove(this);
            Stop();
        }

        void BuildGraph()
        {
            var g = new PlayableGraph { g = new GraphData() };
            graph = g.g;
            runs = m_PlayableAsset.Clips().Select(c =>
            {
                Playable p = c.asset is PlayableAsset a ? a.CreatePlayable(g, gameObject) : Playable.Null;
                if (p.node != null)
                {
                    p.node.duration = c.duration;
                }
                return new Run { clip = c, playable = p };
            }).ToList();
            foreach (Run r in runs)
            {
                Of(r)?.OnGraphStart(r.playable);
            }
        }

        void DestroyGraph()
        {
            if (graph == null)
            {
                return;
            }
            List<Run> old = runs;
            graph.destroyed = true;
            graph = null;
            runs = new List<Run>();
            foreach (Run r in old)
            {
                IPlayableBehaviour b = Of(r);
                if (r.active)
                {
                    b?.OnBehaviourPause(r.playable, new FrameData { weight = 1f });
                }
                b?.OnGraphStop(r.playable);
                b?.OnPlayableDestroy(r.playable);
            }
        }

        static IPlayableBehaviour Of(Run r) => r.playable.node?.behaviour;

        void Tick()
        {
            if (m_State != PlayState.Playing || graph == null)
            {
                return;
            }
            // DSPClock mode falls through to the unscaled frame delta in this stub, whereas Unity
            // advances a director in that mode by the audio DSP clock.
            float dt = m_TimeUpdateMode == DirectorUpdateMode.Manual ? 0f : m_TimeUpdateMode == DirectorUpdateMode.GameTime ? Time.deltaTime : Time.unscaledDeltaTime;
            double prev = m_Time, d = duration;
            m_Time += dt;
            if (m_Time < d)
            {
                Process(prev, m_Time, dt);
                return;
            }
            switch (m_ExtrapolationMode)
            {
                case DirectorWrapMode.Hold:
                    m_Time = d;
                    Process(prev, d, dt);
                    break;
                case DirectorWrapMode.Loop:
                    Process(prev, d, dt);
                    if (m_State == PlayState.Playing && graph != null && d > 0d)
                    {
                        m_Time %= d;
                        Process(0d, m_Time, dt);
                    }
                    break;
                default:
                    Process(prev, d, dt);
                    if (graph != null)
                    {
                        Stop();
                    }
                    break;
            }
        }

        /// <summary>Plays, runs and pauses the clips that time went through from prev to now.</summary>
        void Process(double prev, double now, float dt)
        {
            GraphData g = graph;
            foreach (Run r in runs.ToList())
            {
                TimelineClip c = r.clip;
                bool inside = c.start <= now && now < c.end;
                bool touched = inside || c.start < now && c.end > prev;
                IPlayableBehaviour b = Of(r);
                if (r.playable.node != null)
                {
                    r.playable.node.time = Math.Min(Math.Max(now - c.start, 0d), c.duration);
                }
                // Weight is always 1 in this stub, with no easing or blending between overlapping
                // clips, unlike Unity, which passes the clip's mixed weight.
                var info = new FrameData { deltaTime = dt, weight = 1f };
                if (touched && !r.active)
                {
                    r.active = true;
                    b?.OnBehaviourPlay(r.playable, info);
                }
                if (r.active && graph == g)
                {
                    b?.PrepareFrame(r.playable, info);
                    // Player data is always null in this stub, while Unity passes the object bound
                    // to the output that the clip plays through.
                    b?.ProcessFrame(r.playable, info, null);
                }
                if (r.active && !inside && graph == g)
                {
                    r.active = false;
                    b?.OnBehaviourPause(r.playable, info);
                }
                if (graph != g || m_State != PlayState.Playing && dt > 0f)
                {
                    return;
                }
            }
        }
    }
}
