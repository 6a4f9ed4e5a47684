// Stand-in for UnityEngine.Animations' playable types: an animation output that keeps its weight, and the clip and
// controller playables the scripts name.
using System;
using UnityEngine.Playables;

namespace UnityEngine.Animations
{
    public struct AnimationPlayableOutput
    {
        internal OutputData o;

        public static AnimationPlayableOutput Create(PlayableGraph graph, string name, Animator target)
        {
            var o = new OutputData { type = typeof(AnimationPlayableOutput), name = name, target = target };
            graph.g.outputs.Add(o);
            return new AnimationPlayableOutput { o = o };
        }

        OutputData Data => o ?? throw new InvalidOperationException("This PlayableOutput is invalid.");

        public void SetWeight(float value) => Data.weight = value;
        public float GetWeight() => Data.weight;

        public static explicit operator AnimationPlayableOutput(PlayableOutput output) => new AnimationPlayableOutput { o = output.o };
        public static implicit operator PlayableOutput(AnimationPlayableOutput output) => new PlayableOutput { o = output.o };
    }

    /// <summary>
    /// This struct and AnimatorControllerPlayable have no members here; Unity's have Create and
    /// playable methods.
    /// </summary>
    public struct AnimationClipPlayable
    {
    }

    public struct AnimatorControllerPlayable
    {
    }
}
