// Stand-in for DOTween's statics (DOTween.To/Sequence/Kill/Complete) and its TweenSettingsExtensions and
// TweenExtensions: settings chain on the tween itself; controls act on the live tween and ignore a null or dead one.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Sequence Sequence() => new Sequence();

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            new ValueTweener<float>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b);

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration) =>
            new ValueTweener<int>(getter, setter, endValue, duration, (a, b, t) => (int)Math.Round(a + (b - a) * t), (a, b) => a + b);

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration) =>
            new ValueTweener<Vector2>(getter, setter, endValue, duration, Vector2.LerpUnclamped, (a, b) => a + b);

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) =>
            new ValueTweener<Vector3>(getter, setter, endValue, duration, Vector3.LerpUnclamped, (a, b) => a + b);

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) =>
            new ValueTweener<Color>(getter, setter, endValue, duration, Color.LerpUnclamped, (a, b) => a + b);

        static bool Matches(Tween t, object targetOrId) => ReferenceEquals(t.target, targetOrId) || Equals(t.id, targetOrId);

        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (Tween t in TweenManager.Live)
            {
                if (Matches(t, targetOrId))
                {
                    t.Kill(complete);
                    n++;
                }
            }
            return n;
        }

        public static int KillAll(bool complete = false)
        {
            int n = 0;
            foreach (Tween t in TweenManager.Live)
            {
                t.Kill(complete);
                n++;
            }
            return n;
        }

        public static int Complete(object targetOrId, bool withCallbacks = false)
        {
            int n = 0;
            foreach (Tween t in TweenManager.Live)
            {
                if (Matches(t, targetOrId) && t.active && !t.complete)
                {
                    t.Complete(withCallbacks);
                    n++;
                }
            }
            return n;
        }
    }

    /// <summary>
    /// Every setting here reads or writes the tween at once, so a null tween throws a
    /// NullReferenceException and a killed tween can still be changed, unlike DOTween, whose
    /// settings return a null or inactive tween untouched.
    /// </summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            t.easeCurve = null;
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            t.easeCurve = animCurve;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            if (!t.startedUp)
            {
                t.loops = loops < 0 ? -1 : Math.Max(1, loops);
                t.loopType = loopType;
            }
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (!t.started)
            {
                t.delay = t.delayLeft = delay;
            }
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.unscaled = isIndependentUpdate;
            return t;
        }

        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween
        {
            if (!t.startedUp)
            {
                t.relative = isRelative;
            }
            return t;
        }

        public static T From<T>(this T t, bool isRelative = false) where T : Tweener
        {
            t.MakeFrom(isRelative);
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween
        {
            t.autoKill = autoKillOnCompletion;
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            t.id = id;
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            t.target = target;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStart = action;
            return t;
        }

        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onPlay = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onUpdate = action;
            return t;
        }

        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStepComplete = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onKill = action;
            return t;
        }
    }

    public static class TweenExtensions
    {
        static bool Usable(Tween t) => t != null && t.active && t.parent == null;

        public static void Kill(this Tween t, bool complete = false)
        {
            if (Usable(t))
            {
                if (complete)
                {
                    t.Complete();
                }
                t.KillNow();
            }
        }

        // Sends the tween to its end (not for infinite loops); a sequence's own callbacks fire only withCallbacks.
        public static void Complete(this Tween t, bool withCallbacks = false)
        {
            if (Usable(t) && t.loops >= 0)
            {
                t.GotoPos(t.FullDuration, true, withCallbacks);
            }
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (Usable(t) && !t.playing)
            {
                t.playing = true;
                if (t.started)
                {
                    t.onPlay?.Invoke();
                }
            }
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (Usable(t))
            {
                t.playing = false;
            }
            return t;
        }

        public static void Rewind(this Tween t, bool includeDelay = true)
        {
            if (Usable(t))
            {
                t.playing = false;
                if (t.startedUp)
                {
                    t.GotoPos(0f, false);
                }
                t.started = false;
                t.delayLeft = includeDelay ? t.delay : 0f;
            }
        }

        public static void Restart(this Tween t, bool includeDelay = true)
        {
            if (Usable(t))
            {
                t.Rewind(includeDelay);
                t.Play();
            }
        }

        public static void Goto(this Tween t, float to, bool andPlay = false)
        {
            if (Usable(t))
            {
                t.GotoPos(to, true);
                if (t.active)
                {
                    t.playing = andPlay && !t.complete;
                }
            }
        }

        // Path tweens: jumps to the time the path reaches that waypoint (0 is where the path starts).
        public static void GotoWaypoint(this Tween t, int waypointIndex, bool andPlay = false)
        {
            if (Usable(t) && t is ValueTweener<Vector3> v && v.path != null)
            {
                if (!t.startedUp)
                {
                    t.startedUp = true;
                    t.Startup();
                }
                t.Goto(v.path.WaypointTime(v, waypointIndex) * t.duration, andPlay);
            }
        }

        public static bool IsActive(this Tween t) => t != null && t.active;
        public static bool IsPlaying(this Tween t) => t != null && t.active && t.playing;
        public static bool IsComplete(this Tween t) => t != null && t.active && t.complete;
        public static float Duration(this Tween t, bool includeLoops = true) => includeLoops ? t.FullDuration : t.duration;
        public static float Elapsed(this Tween t, bool includeLoops = true) => includeLoops ? t.position : t.position - t.curLoop * t.duration;

        public static float ElapsedPercentage(this Tween t, bool includeLoops = true)
        {
            float whole = t.Duration(includeLoops);
            return whole > 0f ? t.Elapsed(includeLoops) / whole : 1f;
        }

        public static YieldInstruction WaitForCompletion(this Tween t) => new TweenWait(t);

        sealed class TweenWait : YieldInstruction, IWaitable
        {
            readonly Tween tween;

            internal TweenWait(Tween tween)
            {
                this.tween = tween;
            }

            public bool KeepWaiting => tween != null && tween.active && !tween.complete;
        }
    }
}
