// Stand-in for the engine's message sending (by name, any visibility, inherited), its coroutine scheduler with the
// yield instructions, and MonoBehaviour.Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo Find(Type type, string name, int argCount)
        {
            if (cache.TryGetValue((type, name, argCount), out MethodInfo m))
            {
                return m;
            }
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argCount && !x.IsGenericMethodDefinition);
                if (m != null)
                {
                    break;
                }
            }
            cache[(type, name, argCount)] = m;
            return m;
        }

        /// <summary>Sends a message without argument; exceptions are logged as the engine does.</summary>
        internal static object Send(Object target, string name)
        {
            MethodInfo m = Find(target.GetType(), name, 0);
            if (m == null)
            {
                return null;
            }
            try
            {
                return m.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, target);
                return null;
            }
        }

        internal static void Send(GameObject go, string name)
        {
            if (!go.live)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour)
                {
                    Send(c, name);
                }
            }
        }

        internal static bool Call(MonoBehaviour target, string name, object arg)
        {
            MethodInfo m = arg == null ? Find(target.GetType(), name, 0) ?? Find(target.GetType(), name, 1) : Find(target.GetType(), name, 1);
            if (m == null)
            {
                return false;
            }
            try
            {
                object[] args = m.GetParameters().Length == 0 ? null : new[] { arg };
                object r = m.Invoke(target, args);
                if (r is IEnumerator e)
                {
                    target.StartCoroutine(e);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, target);
            }
            return true;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset()
        {
        }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float end = -1f;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (end < 0f)
                {
                    end = Time.realtimeSinceStartup + waitTime;
                }
                if (Time.realtimeSinceStartup < end)
                {
                    return true;
                }
                end = -1f;
                return false;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting => predicate();
    }

    /// <summary>A yield instruction of the stand-ins (scene loads, tweens) that waits while KeepWaiting holds.</summary>
    internal interface IWaitable
    {
        bool KeepWaiting { get; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal IEnumerator routine;
        internal string methodName;
        internal bool done;
        internal object waitFor;
        internal int resumeFrame;
        internal float resumeTime;
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, routine = routine };
            co.stack.Push(routine);
            running.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, co.owner);
                    Finish(co);
                    return;
                }
                if (co.done)
                {
                    return;
                }
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        Finish(co);
                        return;
                    }
                    continue;
                }
                object cur = top.Current;
                switch (cur)
                {
                    case IEnumerator e:
                        co.stack.Push(e);
                        continue;
                    case Coroutine c when c.done:
                        continue;
                    case WaitForSeconds w:
                        co.waitFor = w;
                        co.resumeTime = Time.time + w.seconds;
                        return;
                    // A WaitForFixedUpdate also ends up in this case, so the coroutine resumes on
                    // the next frame; in Unity it resumes only after the next fixed (physics)
                    // update.
                    default:
                        co.waitFor = cur;
                        co.resumeFrame = Time.frameCount + 1;
                        return;
                }
            }
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            running.Remove(co);
        }

        internal static void Run(bool endOfFrame)
        {
            foreach (Coroutine co in running.ToArray())
            {
                if (co.done || co.owner.destroyed)
                {
                    continue;
                }
                bool ready;
                switch (co.waitFor)
                {
                    case WaitForEndOfFrame _:
                        ready = endOfFrame;
                        break;
                    case WaitForSeconds _:
                        ready = !endOfFrame && Time.time >= co.resumeTime;
                        break;
                    case Coroutine c:
                        ready = !endOfFrame && c.done;
                        break;
                    case IWaitable w:
                        ready = !endOfFrame && !w.KeepWaiting;
                        break;
                    default:
                        ready = !endOfFrame && Time.frameCount >= co.resumeFrame;
                        break;
                }
                if (ready)
                {
                    co.waitFor = null;
                    Step(co);
                }
            }
        }

        internal static void Stop(MonoBehaviour owner, Coroutine co)
        {
            if (co != null && co.owner == owner)
            {
                Finish(co);
            }
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in running.Where(c => c.owner == owner && c.routine == routine).ToArray())
            {
                Finish(co);
            }
        }

        /// <summary>
        /// This stub matches coroutines by whether their iterator's type name contains
        /// "&lt;name&gt;", so it stops them however they were started; Unity's
        /// StopCoroutine(string) stops only coroutines that were started by name.
        /// </summary>
        internal static void StopNamed(MonoBehaviour owner, string name)
        {
            foreach (Coroutine co in running.Where(c => c.owner == owner && c.routine.GetType().Name.Contains("<" + name + ">")).ToArray())
            {
                Finish(co);
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in running.Where(c => c.owner == owner).ToArray())
            {
                Finish(co);
            }
        }

        internal static void Clear() => running.Clear();
    }

    internal static class Invokes
    {
        class Pending
        {
            public MonoBehaviour target;
            public string method;
            public float time;
            public float repeat;
        }

        static readonly List<Pending> pending = new List<Pending>();

        internal static void Add(MonoBehaviour target, string method, float time, float repeat) =>
            pending.Add(new Pending { target = target, method = method, time = Time.time + time, repeat = repeat });

        internal static void Cancel(MonoBehaviour target, string method) =>
            pending.RemoveAll(p => p.target == (object)target && (method == null || p.method == method));

        internal static bool IsInvoking(MonoBehaviour target, string method) =>
            pending.Any(p => p.target == (object)target && (method == null || p.method == method));

        internal static void Run()
        {
            foreach (Pending p in pending.ToArray())
            {
                if (!pending.Contains(p) || p.time > Time.time)
                {
                    continue;
                }
                if (p.repeat > 0f)
                {
                    p.time += p.repeat;
                }
                else
                {
                    pending.Remove(p);
                }
                if (p.target.destroyed)
                {
                    pending.Remove(p);
                    continue;
                }
                // With a null argument, Messages.Call also accepts a method with one parameter and
                // passes it null. Unity's Invoke calls only methods that take no parameters.
                if (!Messages.Call(p.target, p.method, null))
                {
                    Debug.LogError("Trying to Invoke method: " + p.target.GetType().Name + "." + p.method + " couldn't be called.");
                }
            }
        }

        internal static void Clear() => pending.Clear();
    }
}
