// Stand-in for UnityEngine.Playables (PlayableGraph, Playable, ScriptPlayable<T>, PlayableOutput, PlayableBehaviour,
// PlayableAsset, FrameData and the enums): plain handles on graph data that the director and SimpleAnimation drive.
using System;
using System.Collections.Generic;
using UnityEngine.Timeline;

namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing, Delayed }
    public enum DirectorWrapMode { Hold, Loop, None }
    public enum DirectorUpdateMode { DSPClock, GameTime, UnscaledGameTime, Manual }

    internal sealed class PlayableNode
    {
        internal GraphData graph;
        internal IPlayableBehaviour behaviour;
        internal double time, duration = double.PositiveInfinity;
    }

    internal sealed class GraphData
    {
        internal readonly List<OutputData> outputs = new List<OutputData>();
        internal bool destroyed;
    }

    internal sealed class OutputData
    {
        internal Type type;
        internal string name;
        internal Object target;
        internal float weight = 1f;
    }

    public struct PlayableHandle
    {
        internal PlayableNode node;

        public bool IsValid() => node != null && !node.graph.destroyed;
    }

    public interface IPlayable
    {
        PlayableHandle GetHandle();
    }

    public static class PlayableExtensions
    {
        public static bool IsValid<U>(this U playable) where U : struct, IPlayable => playable.GetHandle().IsValid();
        public static double GetTime<U>(this U playable) where U : struct, IPlayable => playable.GetHandle().node?.time ?? 0d;
        public static double GetDuration<U>(this U playable) where U : struct, IPlayable => playable.GetHandle().node?.duration ?? 0d;
    }

    public struct Playable : IPlayable
    {
        internal PlayableNode node;

        public static Playable Null => default;
        public PlayableHandle GetHandle() => new PlayableHandle { node = node };
    }

    public struct ScriptPlayable<T> : IPlayable where T : class, IPlayableBehaviour, new()
    {
        internal PlayableNode node;

        public static ScriptPlayable<T> Create(PlayableGraph graph, int inputCount = 0) => Create(graph, null, inputCount);

        /// <summary>A playable running a new behaviour, or a copy of the template's serialized fields.</summary>
        public static ScriptPlayable<T> Create(PlayableGraph graph, T template, int inputCount = 0)
        {
            // The inputCount argument is ignored in this stub and the playable gets no inputs,
            // whereas Unity's ScriptPlayable<T>.Create gives the playable that many input ports.
            T behaviour = new T();
            if (template != null)
            {
                Cloner.CopyFields(template, behaviour, new Dictionary<Object, Object>());
            }
            var p = new ScriptPlayable<T> { node = new PlayableNode { graph = graph.g, behaviour = behaviour } };
            behaviour.OnPlayableCreate(p);
            return p;
        }

        public T GetBehaviour() => node?.behaviour as T;
        public PlayableHandle GetHandle() => new PlayableHandle { node = node };

        public static implicit operator Playable(ScriptPlayable<T> playable) => new Playable { node = playable.node };
        public static explicit operator ScriptPlayable<T>(Playable playable) => new ScriptPlayable<T> { node = playable.node };
    }

    public struct PlayableOutput
    {
        internal OutputData o;

        public static PlayableOutput Null => default;
        public bool IsOutputValid() => o != null;
    }

    public struct PlayableGraph
    {
        internal GraphData g;

        public static PlayableGraph Create() => new PlayableGraph { g = new GraphData() };

        public bool IsValid() => g != null && !g.destroyed;

        public PlayableOutput GetOutputByType<T>(int index) where T : struct
        {
            int i = 0;
            foreach (OutputData o in g?.outputs ?? new List<OutputData>())
            {
                if (o.type == typeof(T) && i++ == index)
                {
                    return new PlayableOutput { o = o };
                }
            }
            return PlayableOutput.Null;
        }
    }

    /// <summary>
    /// Only deltaTime and weight exist in this stub, and only the director sets them; Unity's
    /// FrameData has further read-only members, such as frameId and effectiveWeight.
    /// </summary>
    public struct FrameData
    {
        public float deltaTime { get; internal set; }
        public float weight { get; internal set; }
    }

    public interface IPlayableBehaviour
    {
        void OnGraphStart(Playable playable);
        void OnGraphStop(Playable playable);
        void OnPlayableCreate(Playable playable);
        void OnPlayableDestroy(Playable playable);
        void OnBehaviourPlay(Playable playable, FrameData info);
        void OnBehaviourPause(Playable playable, FrameData info);
        void PrepareFrame(Playable playable, FrameData info);
        void ProcessFrame(Playable playable, FrameData info, object playerData);
    }

    [Serializable]
    public abstract class PlayableBehaviour : IPlayableBehaviour
    {
        public virtual void OnGraphStart(Playable playable)
        {
        }

        public virtual void OnGraphStop(Playable playable)
        {
        }

        public virtual void OnPlayableCreate(Playable playable)
        {
        }

        public virtual void OnPlayableDestroy(Playable playable)
        {
        }

        public virtual void OnBehaviourPlay(Playable playable, FrameData info)
        {
        }

        public virtual void OnBehaviourPause(Playable playable, FrameData info)
        {
        }

        public virtual void PrepareFrame(Playable playable, FrameData info)
        {
        }

        public virtual void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
        }
    }

    public abstract class PlayableAsset : ScriptableObject
    {
        public virtual double duration => double.PositiveInfinity;

        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);

        /// <summary>The clips a director plays for this asset: a timeline's clips, or the asset itself from 0.</summary>
        internal virtual IEnumerable<TimelineClip> Clips()
        {
            yield return new TimelineClip { m_Duration = duration, m_Asset = this };
        }
    }
}
