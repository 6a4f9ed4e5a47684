// Stand-in for the open-source SimpleAnimation component: named states over clips that play (show names the playing one), stop and cross-fade
// their weights on game time (a non-looping clip stops at its end); its graph has one animation output.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Playables;

[RequireComponent(typeof(Animator))]
public class SimpleAnimation : MonoBehaviour
{
    static readonly LiveSet<SimpleAnimation> live = new LiveSet<SimpleAnimation>(a => a.Step(Time.deltaTime));

    public class State
    {
        internal float fadeFrom, fadeTo, fadeTime, fadeLength;

        internal State(AnimationClip clip, string name)
        {
            this.clip = clip;
            this.name = name;
        }

        public AnimationClip clip { get; }
        public string name { get; }
        public bool enabled { get; set; }
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public float weight { get; set; }
        public float length => clip != null && clip.length > 0f ? clip.length : 1f;
        public float normalizedTime { get => time / length; set => time = value * length; }

        internal void Halt()
        {
            enabled = false;
            weight = 0f;
            time = 0f;
            fadeLength = 0f;
        }
    }

    readonly List<State> states = new List<State>();
    PlayableGraph graph;

    /// <summary>
    /// Only stored here; the real component passes the culling mode on to its Animator.
    /// </summary>
    public AnimatorCullingMode cullingMode { get; set; }
    public bool isPlaying => states.Exists(s => s.enabled);

    internal override string Describe() => isPlaying ? "clip=" + states.Find(s => s.enabled).name : null;

    public State GetState(string stateName) => states.Find(s => s.name == stateName);
    public IEnumerable<State> GetStates() => states.ToArray();

    public void AddClip(AnimationClip clip, string newName) => AddState(clip, newName);

    public void AddState(AnimationClip clip, string name)
    {
        if (GetState(name) == null)
        {
            states.Add(new State(clip, name));
        }
    }

    /// <summary>Plays the state at full weight and stops the others; a state already playing keeps its time.</summary>
    public bool Play(string stateName)
    {
        State state = GetState(stateName);
        if (state == null)
        {
            Debug.LogError("Animation state " + stateName + " not found");
            return false;
        }
        foreach (State s in states)
        {
            if (s != state)
            {
                s.Halt();
            }
        }
        if (!state.enabled)
        {
            state.time = 0f;
        }
        state.enabled = true;
        state.weight = 1f;
        state.fadeLength = 0f;
        return true;
    }

    public void CrossFade(string stateName, float fadeLength)
    {
        State state = GetState(stateName);
        if (state == null || fadeLength <= 0f)
        {
            Play(stateName);
            return;
        }
        foreach (State s in states)
        {
            if (s != state && (s.enabled || s.weight > 0f))
            {
                Fade(s, 0f, fadeLength);
            }
        }
        if (!state.enabled)
        {
            state.time = 0f;
            state.enabled = true;
        }
        Fade(state, 1f, fadeLength);
    }

    static void Fade(State s, float to, float length)
    {
        s.fadeFrom = s.weight;
        s.fadeTo = to;
        s.fadeTime = 0f;
        s.fadeLength = length;
    }

    public void Stop(string stateName) => GetState(stateName)?.Halt();

    public void Stop() => states.ForEach(s => s.Halt());

    /// <summary>
    /// The graph is made on first call, with an output bound to the Animator but nothing feeding
    /// it, so these states never pose the Animator as the real component's graph does.
    /// </summary>
    public PlayableGraph GetGraph()
    {
        if (!graph.IsValid())
        {
            graph = PlayableGraph.Create();
            AnimationPlayableOutput.Create(graph, "Animation", GetComponent<Animator>());
        }
        return graph;
    }

    void OnEnable() => live.Add(this);

    void OnDisable() => live.Remove(this);

    /// <summary>
    /// Times and weights advance only through this step, driven by the shared live set, and are
    /// kept as plain numbers.
    /// </summary>
    void Step(float dt)
    {
        foreach (State s in states)
        {
            if (s.fadeLength > 0f)
            {
                s.fadeTime += dt;
                s.weight = Mathf.Lerp(s.fadeFrom, s.fadeTo, s.fadeTime / s.fadeLength);
                if (s.fadeTime >= s.fadeLength)
                {
                    s.fadeLength = 0f;
                    if (s.fadeTo <= 0f)
                    {
                        s.Halt();
                    }
                }
            }
            if (!s.enabled)
            {
                continue;
            }
            s.time += dt * s.speed;
            if (s.time >= s.length && (s.clip == null || !s.clip.isLooping))
            {
                s.Halt();
            }
        }
    }
}
