// Stand-in for UnityEngine.AnimationCurve and UnityEngine.Keyframe: keys sorted by time, evaluated by Hermite interpolation.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        /// <summary>
        /// A plain field that hands out the live array, so editing its elements changes the curve,
        /// unlike Unity, whose keys property returns a copy.
        /// </summary>
        public Keyframe[] keys;

        public AnimationCurve()
        {
            keys = new Keyframe[0];
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys ?? new Keyframe[0];
        }

        public int length => keys == null ? 0 : keys.Length;

        public Keyframe this[int index] => keys[index];

        // Inserts the key in time order; returns its index, or -1 when a key already sits at that time.
        public int AddKey(Keyframe key)
        {
            Keyframe[] old = keys ?? new Keyframe[0];
            int i = 0;
            while (i < old.Length && old[i].time < key.time)
            {
                i++;
            }
            if (i < old.Length && old[i].time == key.time)
            {
                return -1;
            }
            Keyframe[] k = new Keyframe[old.Length + 1];
            Array.Copy(old, k, i);
            k[i] = key;
            Array.Copy(old, i, k, i + 1, old.Length - i);
            keys = k;
            return i;
        }

        public int AddKey(float time, float value) => AddKey(new Keyframe(time, value));

        // Outside the keys' range the curve holds its first or last value; an empty curve is 0.
        public float Evaluate(float time)
        {
            int n = length;
            if (n == 0)
            {
                return 0f;
            }
            if (n == 1 || time <= keys[0].time)
            {
                return keys[0].value;
            }
            if (time >= keys[n - 1].time)
            {
                return keys[n - 1].value;
            }
            int i = 1;
            while (keys[i].time < time)
            {
                i++;
            }
            Keyframe k0 = keys[i - 1], k1 = keys[i];
            float dt = k1.time - k0.time;
            if (dt <= 0f)
            {
                return k1.value;
            }
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
            {
                return k0.value; // stepped
            }
            float s = (time - k0.time) / dt, s2 = s * s, s3 = s2 * s;
            // Plain cubic Hermite only; Unity's weighted tangents (inWeight, outWeight,
            // weightedMode) have no counterpart in this stub.
            return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * dt * k0.outTangent
                + (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * dt * k1.inTangent;
        }

        public static AnimationCurve Constant(float timeStart, float timeEnd, float value) =>
            new AnimationCurve(new Keyframe(timeStart, value), new Keyframe(timeEnd, value));

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
            {
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            }
            float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
            {
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            }
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }
    }
}
