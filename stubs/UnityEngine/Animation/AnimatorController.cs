// Stand-in for UnityEngine.RuntimeAnimatorController, AnimationClip, StateMachineBehaviour and
// AnimatorControllerParameter: a controller is a state machine read from its JSON form (shared/DESIGN.md §3); clips
// are blank placeholders with a length, whose state may set properties of the Animator's components ("set") as the
// clip's curves would. An any-state transition may go to the current state unless "toSelf" is false, as in Unity.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine.Animations;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public class AnimatorControllerParameter
    {
        public string name;
        public AnimatorControllerParameterType type;
        public float defaultFloat;
        public int defaultInt;
        public bool defaultBool;

        public int nameHash => Animator.StringToHash(name);
    }

    public sealed class AnimationClip : Object, IPlaceholder
    {
        /// <summary>
        /// A clip holds no curves: its length and loop flag are plain serialized fields, where
        /// Unity works them out from the clip's keys and settings.
        /// </summary>
        [SerializeField]
        internal float m_Length = 1f;
        [SerializeField]
        internal bool m_Loop;

        public float length => m_Length;
        public float averageDuration => m_Length;
        public bool isLooping => m_Loop;

        void IPlaceholder.SetLength(float length) => m_Length = length;
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        /// <summary>
        /// Only the enter, update and exit callbacks are here, the last also with a playable
        /// overload; Unity's class also has OnStateMove, OnStateIK, OnStateMachineEnter and
        /// OnStateMachineExit, with playable overloads of each.
        /// </summary>
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, AnimatorControllerPlayable controller)
        {
        }
    }

    public class RuntimeAnimatorController : Object, IJsonAsset
    {
        internal readonly List<AnimatorControllerParameter> parameters = new List<AnimatorControllerParameter>();
        internal readonly List<ControllerState> states = new List<ControllerState>();
        internal readonly List<ControllerTransition> anyState = new List<ControllerTransition>();
        internal string defaultState;

        public AnimationClip[] animationClips => states.Select(s => s.clip).Distinct().ToArray();

        internal ControllerState Find(int hash) => states.FirstOrDefault(s => s.hash == hash || s.fullPathHash == hash);

        internal AnimatorControllerParameter Parameter(int hash) => parameters.FirstOrDefault(p => p.nameHash == hash);

        void IJsonAsset.Read(JsonElement json, AssetReader reader)
        {
            if (json.TryGetProperty("parameters", out JsonElement ps))
            {
                foreach (JsonProperty p in ps.EnumerateObject())
                {
                    bool full = p.Value.ValueKind == JsonValueKind.Object;
                    var par = new AnimatorControllerParameter
                    {
                        name = p.Name,
                        type = (AnimatorControllerParameterType)Enum.Parse(typeof(AnimatorControllerParameterType), full ? p.Value.GetProperty("type").GetString() : p.Value.GetString()),
                    };
                    if (full && p.Value.TryGetProperty("default", out JsonElement d))
                    {
                        par.defaultBool = d.ValueKind == JsonValueKind.True;
                        par.defaultFloat = d.ValueKind == JsonValueKind.Number ? d.GetSingle() : 0f;
                        par.defaultInt = (int)par.defaultFloat;
                    }
                    parameters.Add(par);
                }
            }
            defaultState = json.TryGetProperty("default", out JsonElement def) ? def.GetString() : null;
            if (json.TryGetProperty("states", out JsonElement st))
            {
                states.AddRange(st.EnumerateArray().Select(s => ReadState(s, reader)));
            }
            if (json.TryGetProperty("anyState", out JsonElement any))
            {
                anyState.AddRange(any.EnumerateArray().Select(ReadTransition));
            }
        }

        ControllerState ReadState(JsonElement json, AssetReader reader)
        {
            string name = json.GetProperty("name").GetString();
            // Every state's full path is hashed as if it sat directly on a layer named Base Layer,
            // so a state in another layer or in a sub-state machine gets a different fullPathHash
            // here than in Unity, which hashes the state's actual path.
            var s = new ControllerState { name = name, hash = Animator.StringToHash(name), fullPathHash = Animator.StringToHash("Base Layer." + name) };
            s.clip = json.TryGetProperty("clip", out JsonElement clip) ? (AnimationClip)reader.ReadReference(clip, typeof(AnimationClip)) : null;
            s.length = Mathf.Max(json.TryGetProperty("length", out JsonElement len) ? len.GetSingle() : s.clip != null ? s.clip.length : 1f, 0.0001f);
            s.loop = json.TryGetProperty("loop", out JsonElement loop) ? loop.GetBoolean() : s.clip != null && s.clip.isLooping;
            s.speed = json.TryGetProperty("speed", out JsonElement speed) ? speed.GetSingle() : 1f;
            s.clip = s.clip ?? new AnimationClip { m_Name = name, m_Length = s.length, m_Loop = s.loop };
            if (json.TryGetProperty("behaviours", out JsonElement bs))
            {
                foreach (JsonElement b in bs.EnumerateArray())
                {
                    Type t = Serializer.FindType(b.GetProperty("$type").GetString());
                    if (t == null)
                    {
                        Debug.LogError(this.name + ": unknown behaviour " + b.GetProperty("$type").GetString());
                        continue;
                    }
                    var behaviour = (StateMachineBehaviour)Serializer.New(t);
                    reader.Populate(behaviour, b);
                    s.behaviours.Add(behaviour);
                }
            }
            if (json.TryGetProperty("events", out JsonElement es))
            {
                s.events.AddRange(es.EnumerateArray().Select(e => new ControllerEvent
                {
                    time = e.GetProperty("time").GetSingle(),
                    function = e.GetProperty("function").GetString(),
                    arg = e.TryGetProperty("arg", out JsonElement a) ? AssetReader.ReadPlain(a) : null,
                }));
            }
            if (json.TryGetProperty("transitions", out JsonElement ts))
            {
                s.transitions.AddRange(ts.EnumerateArray().Select(ReadTransition));
            }
            if (json.TryGetProperty("set", out JsonElement set))
            {
                s.values.AddRange(set.EnumerateArray().Select(v =>
                {
                    Type type = Serializer.FindType(v.GetProperty("type").GetString());
                    string property = v.GetProperty("property").GetString();
                    return (type, property, reader.Read(v.GetProperty("value"), type.GetProperty(property).PropertyType));
                }));
            }
            return s;
        }

        static ControllerTransition ReadTransition(JsonElement json)
        {
            var t = new ControllerTransition
            {
                to = Animator.StringToHash(json.GetProperty("to").GetString()),
                exitTime = json.TryGetProperty("exitTime", out JsonElement e) ? e.GetSingle() : -1f,
                duration = json.TryGetProperty("duration", out JsonElement d) ? d.GetSingle() : 0f,
                toSelf = !json.TryGetProperty("toSelf", out JsonElement self) || self.GetBoolean(),
            };
            if (json.TryGetProperty("conditions", out JsonElement cs))
            {
                foreach (JsonElement c in cs.EnumerateArray())
                {
                    bool hasValue = c.TryGetProperty("value", out JsonElement v);
                    string mode = c.TryGetProperty("mode", out JsonElement m) ? m.GetString()
                        : !hasValue || v.ValueKind == JsonValueKind.True ? "If" : v.ValueKind == JsonValueKind.False ? "IfNot" : "Equals";
                    t.conditions.Add(new ControllerCondition
                    {
                        param = Animator.StringToHash(c.GetProperty("param").GetString()),
                        mode = mode,
                        value = hasValue && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : 0f,
                    });
                }
            }
            return t;
        }
    }

    internal sealed class ControllerState
    {
        internal string name;
        internal int hash, fullPathHash;
        internal float length = 1f, speed = 1f;
        internal bool loop;
        internal AnimationClip clip;
        internal readonly List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        internal readonly List<ControllerEvent> events = new List<ControllerEvent>();
        internal readonly List<ControllerTransition> transitions = new List<ControllerTransition>();
        internal readonly List<(Type type, string property, object value)> values = new List<(Type, string, object)>();
    }

    internal sealed class ControllerTransition
    {
        internal int to;
        internal float exitTime, duration;
        internal bool toSelf;
        internal readonly List<ControllerCondition> conditions = new List<ControllerCondition>();
    }

    internal sealed class ControllerCondition
    {
        internal int param;
        internal string mode;
        internal float value;
    }

    internal sealed class ControllerEvent
    {
        internal float time;
        internal string function;
        internal object arg;
    }
}
