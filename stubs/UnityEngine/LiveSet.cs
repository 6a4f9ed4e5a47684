// Stand-in helper (no engine counterpart): the enabled instances of a stand-in component that the engine advances
// once per frame (animators, sound sources, directors), stepped from Player.Systems.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal sealed class LiveSet<T> where T : Behaviour
    {
        readonly List<T> items = new List<T>();

        internal LiveSet(Action<T> step)
        {
            Player.Systems += () =>
            {
                foreach (T t in items.ToArray())
                {
                    if (!t.destroyed && t.isActiveAndEnabled)
                    {
                        try
                        {
                            step(t);
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e, t);
                        }
                    }
                }
            };
            Player.ResetHooks += items.Clear;
        }

        internal void Add(T t)
        {
            if (!items.Contains(t))
            {
                items.Add(t);
            }
        }

        internal void Remove(T t) => items.Remove(t);
    }
}
