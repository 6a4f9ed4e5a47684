// Stand-in for DOTween's Tween, Tweener and Sequence: a tween moves its value over game time (or unscaled time),
// through its ease, after its delay, over its loops, and fires its callbacks; a sequence places tweens and callbacks
// on one timeline. The stand-in's TweenManager advances every live tween once a frame through Player.Systems.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum LoopType { Restart, Yoyo, Incremental }
    public enum ScrambleMode { None, All, Uppercase, Lowercase, Numerals, Custom }
    public enum PathType { Linear, CatmullRom }

    // Order matters: from InSine on, each family has In, Out, InOut (see Easing).
    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc,
        InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce,
        Flash, InFlash, OutFlash, InOutFlash
    }

    public abstract class Tween
    {
        public object id;
        public object target;
        public TweenCallback onStart, onPlay, onUpdate, onStepComplete, onComplete, onKill;

        internal float duration, delay, delayLeft, position;
        internal int loops = 1, completedLoops, curLoop;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve easeCurve;
        internal bool active = true, playing = true, started, startedUp, complete, autoKill = true, unscaled, relative;
        internal Sequence parent;

        internal Tween(float duration)
        {
            this.duration = Mathf.Max(0f, duration);
            TweenManager.Add(this);
        }

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;
        internal bool TargetGone => target is Object o && o == null;

        internal virtual void Startup()
        {
        }

        // Sets the value for a time inside one loop (0..duration).
        internal abstract void Apply(int loop, float loopPos, bool callbacks);

        internal float Eased(float t) => easeCurve != null ? Easing.Curve(easeCurve, t) : Easing.Evaluate(ease, t);

        internal void Advance(float dt)
        {
            if (!started && delayLeft > 0f)
            {
                delayLeft -= dt;
                if (delayLeft > 0f)
                {
                    return;
                }
                dt = -delayLeft;
            }
            GotoPos(position + dt, true);
        }

        // Moves to a time over all loops (delay excluded); internalCallbacks covers a sequence's own callbacks.
        internal void GotoPos(float to, bool callbacks, bool internalCallbacks = true)
        {
            if (!startedUp)
            {
                startedUp = true;
                Startup();
            }
            if (!started)
            {
                started = true;
                delayLeft = 0f;
                if (callbacks)
                {
                    onStart?.Invoke();
                    if (playing)
                    {
                        onPlay?.Invoke();
                    }
                }
            }
            bool done = to >= FullDuration;
            to = done ? FullDuration : Mathf.Max(0f, to);
            int loop = done ? Mathf.Max(0, loops - 1) : duration > 0f ? (int)(to / duration) : 0;
            float loopPos = done ? duration : to - loop * duration;
            if (loop > curLoop)
            {
                Apply(curLoop, duration, callbacks && internalCallbacks);
            }
            position = to;
            curLoop = loop;
            Apply(loop, loopPos, callbacks && internalCallbacks);
            int nowCompleted = done ? loops : loop;
            if (!callbacks)
            {
                completedLoops = nowCompleted;
                complete = done;
                return;
            }
            onUpdate?.Invoke();
            for (; completedLoops < nowCompleted && active; completedLoops++)
            {
                onStepComplete?.Invoke();
            }
            completedLoops = nowCompleted;
            if (done && !complete)
            {
                complete = true;
                onComplete?.Invoke();
                if (autoKill && parent == null)
                {
                    KillNow();
                }
            }
            complete = done;
        }

        internal void KillNow()
        {
            if (!active)
            {
                return;
            }
            active = false;
            playing = false;
            onKill?.Invoke();
            if (this is Sequence s)
            {
                s.KillChildren();
            }
        }
    }

    public abstract class Tweener : Tween
    {
        internal Tweener(float duration) : base(duration)
        {
        }

        internal abstract void MakeFrom(bool isRelative);
    }

    // A tween of one value of type T read and written through a getter and a setter.
    internal sealed class ValueTweener<T> : Tweener
    {
        readonly DOGetter<T> getter;
        readonly DOSetter<T> setter;
        readonly Func<T, T, float, T> lerp;
        readonly Func<T, T, T> add;
        readonly T endValue;
        internal T start, end;
        internal Func<T, float, T> custom;
        internal TweenPath path;
        bool fromDone;

        internal ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add) : base(duration)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.lerp = lerp;
            this.add = add;
        }

        internal override void Startup()
        {
            if (!fromDone)
            {
                start = getter();
                end = relative && add != null ? add(start, endValue) : endValue;
            }
        }

        internal override void MakeFrom(bool isRelative)
        {
            if (custom != null || startedUp)
            {
                return;
            }
            T current = getter();
            start = isRelative && add != null ? add(current, endValue) : endValue;
            end = current;
            fromDone = true;
            setter(start);
        }

        internal override void Apply(int loop, float loopPos, bool callbacks)
        {
            float t = duration > 0f ? loopPos / duration : 1f;
            if (loopType == LoopType.Yoyo && loop % 2 == 1)
            {
                t = 1f - t;
            }
            float e = Eased(t);
            setter(custom != null ? custom(start, e) : lerp(start, end, loopType == LoopType.Incremental ? loop + e : e));
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<(float at, Tween tween, TweenCallback callback)> items = new List<(float, Tween, TweenCallback)>();
        float lastStart, prevPos = -1f;
        int lastLoop;

        internal Sequence() : base(0f)
        {
            ease = Ease.Linear;
        }

        public Sequence Append(Tween t) => Insert(duration, t);
        public Sequence Join(Tween t) => Insert(lastStart, t);
        public Sequence AppendCallback(TweenCallback callback) => InsertCallback(duration, callback);

        public Sequence Insert(float atPosition, Tween t)
        {
            if (t == null || !t.active || t.parent != null || startedUp)
            {
                return this;
            }
            TweenManager.Remove(t);
            t.parent = this;
            t.playing = true;
            if (t.loops < 0)
            {
                t.loops = 1;
            }
            lastStart = atPosition;
            items.Add((atPosition + t.delay, t, null));
            duration = Mathf.Max(duration, atPosition + t.delay + t.FullDuration);
            return this;
        }

        public Sequence InsertCallback(float atPosition, TweenCallback callback)
        {
            items.Add((atPosition, null, callback));
            duration = Mathf.Max(duration, atPosition);
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        public Sequence PrependInterval(float interval)
        {
            for (int i = 0; i < items.Count; i++)
            {
                items[i] = (items[i].at + interval, items[i].tween, items[i].callback);
            }
            duration += interval;
            lastStart += interval;
            return this;
        }

        internal override void Apply(int loop, float loopPos, bool callbacks)
        {
            if (loop != lastLoop && loopType != LoopType.Yoyo)
            {
                prevPos = -1f;
            }
            lastLoop = loop;
            float t = duration > 0f ? loopPos / duration : 1f;
            if (loopType == LoopType.Yoyo && loop % 2 == 1)
            {
                t = 1f - t;
            }
            float pos = Eased(t) * duration;
            bool back = pos < prevPos;
            for (int n = 0; n < items.Count; n++)
            {
                var item = items[back ? items.Count - 1 - n : n];
                if (item.tween != null)
                {
                    float local = pos - item.at;
                    if ((local >= 0f || item.tween.startedUp) && !item.tween.TargetGone)
                    {
                        item.tween.GotoPos(local, true);
                    }
                }
                else if (callbacks && (back ? item.at >= pos && item.at < prevPos : item.at > prevPos && item.at <= pos))
                {
                    item.callback?.Invoke();
                }
            }
            prevPos = pos;
        }

        internal void KillChildren()
        {
            foreach (var item in items)
            {
                item.tween?.KillNow();
            }
        }
    }

    internal static class Easing
    {
        internal static float Evaluate(Ease ease, float t)
        {
            if (ease == Ease.Unset)
            {
                ease = Ease.OutQuad;
            }
            // Flash, InFlash, OutFlash and InOutFlash all run linear in this stub, unlike DOTween,
            // where these eases flash the value back and forth.
            if (ease == Ease.Linear || ease >= Ease.Flash)
            {
                return t;
            }
            int family = (ease - Ease.InSine) / 3, kind = (ease - Ease.InSine) % 3;
            switch (kind)
            {
                case 0:
                    return In(family, t);
                case 1:
                    return 1f - In(family, 1f - t);
                default:
                    return t < 0.5f ? In(family, 2f * t) / 2f : 1f - In(family, 2f - 2f * t) / 2f;
            }
        }

        // The "in" form of each family: sine, quad, cubic, quart, quint, expo, circ, elastic, back, bounce.
        static float In(int family, float t)
        {
            switch (family)
            {
                case 0:
                    return 1f - Mathf.Cos(t * Mathf.PI / 2f);
                case 1:
                case 2:
                case 3:
                case 4:
                    return Mathf.Pow(t, family + 1);
                case 5:
                    return t <= 0f ? 0f : Mathf.Pow(2f, 10f * t - 10f);
                case 6:
                    return 1f - Mathf.Sqrt(Mathf.Max(0f, 1f - t * t));
                case 7:
                    return t <= 0f || t >= 1f ? t : -Mathf.Pow(2f, 10f * t - 10f) * Mathf.Sin((10f * t - 10.75f) * 2f * Mathf.PI / 3f);
                case 8:
                    return 2.70158f * t * t * t - 1.70158f * t * t;
                default:
                    float u = 1f - t;
                    float b = u < 1f / 2.75f ? 7.5625f * u * u
                        : u < 2f / 2.75f ? 7.5625f * (u -= 1.5f / 2.75f) * u + 0.75f
                        : u < 2.5f / 2.75f ? 7.5625f * (u -= 2.25f / 2.75f) * u + 0.9375f
                        : 7.5625f * (u -= 2.625f / 2.75f) * u + 0.984375f;
                    return 1f - b;
            }
        }

        // An AnimationCurve ease runs over the curve's own time span.
        internal static float Curve(AnimationCurve curve, float t)
        {
            if (curve.length == 0)
            {
                return t;
            }
            float first = curve[0].time, last = curve[curve.length - 1].time;
            return curve.Evaluate(first + (last - first) * t);
        }
    }

    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static TweenManager()
        {
            Player.Systems += Update;
            Player.ResetHooks += tweens.Clear;
        }

        internal static IEnumerable<Tween> Live => tweens.FindAll(t => t.active);
        internal static void Add(Tween t) => tweens.Add(t);
        internal static void Remove(Tween t) => tweens.Remove(t);

        static void Update()
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active)
                {
                    continue;
                }
                if (t.TargetGone)
                {
                    t.KillNow();
                    continue;
                }
                if (!t.playing)
                {
                    continue;
                }
                try
                {
                    t.Advance(t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    t.KillNow();
                }
            }
            tweens.RemoveAll(t => !t.active);
        }
    }
}
