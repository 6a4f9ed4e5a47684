// Stand-in for UnityEngine.Animator, AnimatorStateInfo and AnimatorClipInfo: runs its controller's state machine on
// game time (one layer): parameters, transitions, state behaviours and animation events; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }
    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

    public struct AnimatorStateInfo
    {
        readonly string name;

        internal AnimatorStateInfo(string name, int fullPathHash, int shortNameHash, float normalizedTime, float length, float speed, bool loop)
        {
            this.name = name;
            this.fullPathHash = fullPathHash;
            this.shortNameHash = shortNameHash;
            this.normalizedTime = normalizedTime;
            this.length = length;
            this.speed = speed;
            this.loop = loop;
        }

        public int fullPathHash { get; }
        public int shortNameHash { get; }
        public float normalizedTime { get; }
        public float length { get; }
        public float speed { get; }
        public bool loop { get; }

        public bool IsName(string name) => name == this.name || name == "Base Layer." + this.name;
    }

    public struct AnimatorClipInfo
    {
        internal AnimatorClipInfo(AnimationClip clip, float weight)
        {
            this.clip = clip;
            this.weight = weight;
        }

        public AnimationClip clip { get; }
        public float weight { get; }
    }

    public sealed class Animator : Behaviour
    {
        /// <summary>
        /// AnimatePhysics is stepped here with Time.deltaTime, like Normal; Unity steps it with the
        /// physics update instead.
        /// </summary>
        static readonly LiveSet<Animator> live = new LiveSet<Animator>(a => a.Step(a.m_UpdateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime));
        static readonly uint[] crc = Enumerable.Range(0, 256).Select(n =>
        {
            uint c = (uint)n;
            for (int k = 0; k < 8; k++)
            {
                c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
            }
            return c;
        }).ToArray();

        [SerializeField]
        internal RuntimeAnimatorController m_Controller;
        [SerializeField]
        internal float m_Speed = 1f;
        [SerializeField]
        internal AnimatorCullingMode m_CullingMode;
        [SerializeField]
        internal AnimatorUpdateMode m_UpdateMode;

        sealed class Slot
        {
            internal ControllerState state;
            internal float time, prev;
            internal bool fresh = true;
        }

        RuntimeAnimatorController built;
        readonly Dictionary<ControllerState, StateMachineBehaviour[]> behaviours = new Dictionary<ControllerState, StateMachineBehaviour[]>();
        readonly Dictionary<int, float> values = new Dictionary<int, float>();
        Slot current, next;
        float fade, fadeLength;
        ControllerState pending;
        float pendingTime, pendingFade;
        int generation;

        /// <summary>CRC-32 of the UTF-8 name, as the engine hashes state and parameter names.</summary>
        public static int StringToHash(string name)
        {
            uint c = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                c = crc[(c ^ b) & 0xFF] ^ (c >> 8);
            }
            return (int)~c;
        }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => m_Controller;
            set
            {
                m_Controller = value;
                Rebind();
            }
        }

        public float speed { get => m_Speed; set => m_Speed = value; }
        /// <summary>
        /// Stored only and never read here; in Unity, CullCompletely stops the animation while no
        /// renderer of it is visible.
        /// </summary>
        public AnimatorCullingMode cullingMode { get => m_CullingMode; set => m_CullingMode = value; }
        public AnimatorUpdateMode updateMode { get => m_UpdateMode; set => m_UpdateMode = value; }
        public AnimatorControllerParameter[] parameters => m_Controller == null ? new AnimatorControllerParameter[0] : m_Controller.parameters.ToArray();

        public void SetTrigger(string name) => Set(StringToHash(name), 1f);
        public void SetTrigger(int id) => Set(id, 1f);
        public void ResetTrigger(string name) => Set(StringToHash(name), 0f);
        public void ResetTrigger(int id) => Set(id, 0f);
        public void SetBool(string name, bool value) => Set(StringToHash(name), value ? 1f : 0f);
        public void SetBool(int id, bool value) => Set(id, value ? 1f : 0f);
        public bool GetBool(string name) => Get(StringToHash(name)) != 0f;
        public bool GetBool(int id) => Get(id) != 0f;
        public void SetInteger(string name, int value) => Set(StringToHash(name), value);
        public void SetInteger(int id, int value) => Set(id, value);
        public int GetInteger(string name) => (int)Get(StringToHash(name));
        public int GetInteger(int id) => (int)Get(id);
        public void SetFloat(string name, float value) => Set(StringToHash(name), value);
        public void SetFloat(int id, float value) => Set(id, value);
        public float GetFloat(string name) => Get(StringToHash(name));
        public float GetFloat(int id) => Get(id);

        /// <summary>
        /// Every Play and CrossFade overload here ignores layer, since only one layer runs; Unity
        /// looks the state up in the given layer.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => Request(StringToHash(stateName), normalizedTime, 0f, false);
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) => Request(stateNameHash, normalizedTime, 0f, false);
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity) => Request(StringToHash(stateName), normalizedTimeOffset, normalizedTransitionDuration, true);
        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity) => Request(stateHashName, normalizedTimeOffset, normalizedTransitionDuration, true);
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f) => CrossFadeInFixedTime(StringToHash(stateName), fixedTransitionDuration, layer, fixedTimeOffset);

        public void CrossFadeInFixedTime(int stateHashName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f)
        {
            ControllerState s = m_Controller?.Find(stateHashName);
            Request(stateHashName, s == null ? 0f : fixedTimeOffset / s.length, fixedTransitionDuration, false);
        }

        internal override string Describe() => current == null ? null : "state=" + current.state.name;

        /// <summary>
        /// layerIndex is ignored here and by the other per-layer queries; Unity answers for the
        /// given layer.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => Info(current);
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => Info(next);
        public bool IsInTransition(int layerIndex) => next != null;

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) =>
            current == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo(current.state.clip, next == null ? 1f : 1f - fade / fadeLength) };

        public T GetBehaviour<T>() where T : StateMachineBehaviour => GetBehaviours<T>().FirstOrDefault();

        public T[] GetBehaviours<T>() where T : StateMachineBehaviour
        {
            Build();
            return behaviours.Values.SelectMany(b => b).OfType<T>().ToArray();
        }

        /// <summary>Back to the default state with the default parameter values; the state is entered on the next step.</summary>
        public void Rebind()
        {
            generation++;
            current = next = null;
            pending = null;
            Build();
            ResetValues();
        }

        public void Update(float deltaTime)
        {
            if (m_GameObject != null && m_GameObject.activeInHierarchy)
            {
                Step(deltaTime);
            }
        }

        void OnEnable() => live.Add(this);

        void OnDisable()
        {
            live.Remove(this);
            generation++;
            current = next = null;
            pending = null;
            ResetValues();
        }

        void Set(int id, float value)
        {
            Build();
            values[id] = value;
        }

        float Get(int id)
        {
            Build();
            return values.TryGetValue(id, out float v) ? v : 0f;
        }

        /// <summary>Makes this animator's own copies of the controller's state behaviours, once per controller.</summary>
        void Build()
        {
            if (built == m_Controller)
            {
                return;
            }
            built = m_Controller;
            behaviours.Clear();
            if (m_Controller != null)
            {
                foreach (ControllerState s in m_Controller.states)
                {
                    behaviours[s] = s.behaviours.Select(template =>
                    {
                        var b = (StateMachineBehaviour)Serializer.New(template.GetType());
                        Cloner.CopyFields(template, b, new Dictionary<Object, Object>());
                        b.m_Name = template.m_Name;
                        return b;
                    }).ToArray();
                }
            }
            ResetValues();
        }

        void ResetValues()
        {
            values.Clear();
            foreach (AnimatorControllerParameter p in m_Controller?.parameters ?? new List<AnimatorControllerParameter>())
            {
                values[p.nameHash] = p.type == AnimatorControllerParameterType.Float ? p.defaultFloat : p.type == AnimatorControllerParameterType.Int ? p.defaultInt : p.defaultBool ? 1f : 0f;
            }
        }

        void Request(int hash, float normalizedTime, float duration, bool normalizedDuration)
        {
            ControllerState s = m_Controller?.Find(hash);
            if (s == null)
            {
                if (m_Controller != null)
                {
                    Debug.LogWarning("Animator.GotoState: State could not be found");
                }
                return;
            }
            if (float.IsNegativeInfinity(normalizedTime) && current != null && current.state == s && next == null)
            {
                return;
            }
            pending = s;
            pendingTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
            pendingFade = normalizedDuration && current != null ? duration * current.state.length : duration;
        }

        AnimatorStateInfo Info(Slot s)
        {
            if (s == null)
            {
                return default;
            }
            ControllerState st = s.state;
            return new AnimatorStateInfo(st.name, st.fullPathHash, st.hash, s.time / st.length, st.speed == 0f ? st.length : st.length / Math.Abs(st.speed), st.speed, st.loop);
        }

        internal void Step(float dt)
        {
            if (m_Controller == null || m_Controller.states.Count == 0)
            {
                return;
            }
            Build();
            int gen = generation;
            if (current == null)
            {
                float t = pending == null ? 0f : pendingTime * pending.length;
                current = new Slot { state = pending ?? m_Controller.Find(StringToHash(m_Controller.defaultState)) ?? m_Controller.states[0], time = t, prev = t };
                pending = null;
                if (!Notify(current, 0, gen))
                {
                    return;
                }
            }
            else if (pending != null)
            {
                ControllerState s = pending;
                pending = null;
                if (!Switch(s, pendingTime * s.length, pendingFade, gen))
                {
                    return;
                }
            }
            dt *= m_Speed;
            if (!Advance(current, dt, gen) || next != null && !Advance(next, dt, gen))
            {
                return;
            }
            if (next != null)
            {
                fade += Math.Abs(dt);
                if (fade >= fadeLength)
                {
                    Slot old = current;
                    current = next;
                    next = null;
                    if (!Notify(old, 2, gen))
                    {
                        return;
                    }
                }
            }
            else
            {
                ControllerTransition t = m_Controller.anyState.FirstOrDefault(x => (x.toSelf || x.to != current.state.hash) && Ready(x))
                    ?? current.state.transitions.FirstOrDefault(Ready);
                ControllerState target = t == null ? null : m_Controller.Find(t.to);
                if (target != null)
                {
                    foreach (ControllerCondition c in t.conditions)
                    {
                        AnimatorControllerParameter p = m_Controller.Parameter(c.param);
                        if (c.mode == "If" && (p == null || p.type == AnimatorControllerParameterType.Trigger))
                        {
                            values[c.param] = 0f;
                        }
                    }
                    if (!Switch(target, 0f, t.duration, gen))
                    {
                        return;
                    }
                }
            }
            if (Notify(current, 1, gen) && next != null)
            {
                Notify(next, 1, gen);
            }
        }

        bool Switch(ControllerState target, float time, float duration, int gen)
        {
            var slot = new Slot { state = target, time = time, prev = time };
            if (duration > 0f && current != null)
            {
                Slot dropped = next;
                next = slot;
                fade = 0f;
                fadeLength = duration;
                return (dropped == null || Notify(dropped, 2, gen)) && Notify(slot, 0, gen);
            }
            Slot old = current, oldNext = next;
            current = slot;
            next = null;
            return Notify(slot, 0, gen) && (old == null || Notify(old, 2, gen)) && (oldNext == null || Notify(oldNext, 2, gen));
        }

        bool Ready(ControllerTransition t)
        {
            if (m_Controller.Find(t.to) == null)
            {
                return false;
            }
            if (t.exitTime >= 0f)
            {
                float n = current.time / current.state.length, p = current.prev / current.state.length;
                if (current.state.loop ? !Crossed(p, n, t.exitTime, true) : n < t.exitTime)
                {
                    return false;
                }
            }
            foreach (ControllerCondition c in t.conditions)
            {
                float v = values.TryGetValue(c.param, out float x) ? x : 0f;
                bool met;
                switch (c.mode)
                {
                    case "IfNot": met = v == 0f; break;
                    case "Greater": met = v > c.value; break;
                    case "Less": met = v < c.value; break;
                    case "Equals": met = v == c.value; break;
                    case "NotEqual": met = v != c.value; break;
                    default: met = v != 0f; break;
                }
                if (!met)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>True when normalized time e (or e + k on a loop) lies in (p, n].</summary>
        static bool Crossed(float p, float n, float e, bool loop) =>
            loop ? n >= e && Math.Floor(n - e) > Math.Floor(p - e) : p < e && e <= n;

        bool Advance(Slot s, float dt, int gen)
        {
            s.prev = s.time;
            s.time += dt * s.state.speed;
            float len = s.state.length, from = s.fresh ? s.prev - 1e-5f : s.prev;
            s.fresh = false;
            foreach (ControllerEvent e in s.state.events)
            {
                if (Crossed(from / len, s.time / len, e.time / len, s.state.loop))
                {
                    Fire(e, s.state);
                    if (gen != generation || destroyed)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>Calls the event's function on every MonoBehaviour of this GameObject, as animation events do.</summary>
        void Fire(ControllerEvent e, ControllerState state)
        {
            bool found = false;
            foreach (Component c in m_GameObject.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || c.destroyed)
                {
                    continue;
                }
                var m = Messages.Find(mb.GetType(), e.function, 1) ?? Messages.Find(mb.GetType(), e.function, 0);
                if (m == null)
                {
                    continue;
                }
                found = true;
                try
                {
                    object arg = e.arg;
                    if (m.GetParameters().Length == 1 && arg != null && !m.GetParameters()[0].ParameterType.IsInstanceOfType(arg))
                    {
                        Type pt = m.GetParameters()[0].ParameterType;
                        arg = pt.IsEnum ? Enum.Parse(pt, arg.ToString()) : Convert.ChangeType(arg, pt, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    object r = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg });
                    if (r is IEnumerator routine)
                    {
                        mb.StartCoroutine(routine);
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex.InnerException ?? ex, mb);
                }
            }
            if (!found)
            {
                Debug.LogError("'" + name + "' AnimationEvent '" + e.function + "' on animation '" + state.clip.name + "' has no receiver! Are you missing a component?");
            }
        }

        /// <summary>Calls the state's behaviours (0 enter, 1 update, 2 exit); false when one of them reset or destroyed the animator.</summary>
        bool Notify(Slot s, int what, int gen)
        {
            AnimatorStateInfo info = Info(s);
            // Entering a state sets the properties that its clip animates.
            if (what == 0)
            {
                // Each value is applied once, on entering the state; Unity instead evaluates the
                // clip's curves on every animator update, so values that change over the clip's
                // length are not reproduced here.
                foreach ((Type type, string property, object value) in s.state.values)
                {
                    foreach (Component c in GetComponents(type))
                    {
                        c.GetType().GetProperty(property).SetValue(c, value);
                    }
                }
            }
            foreach (StateMachineBehaviour b in behaviours.TryGetValue(s.state, out StateMachineBehaviour[] list) ? list : new StateMachineBehaviour[0])
            {
                try
                {
                    if (what == 0)
                    {
                        b.OnStateEnter(this, info, 0);
                    }
                    else if (what == 1)
                    {
                        b.OnStateUpdate(this, info, 0);
                    }
                    else
                    {
                        b.OnStateExit(this, info, 0);
                        b.OnStateExit(this, info, 0, default);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e, this);
                }
                if (gen != generation || destroyed)
                {
                    return false;
                }
            }
            return gen == generation && !destroyed;
        }
    }
}
