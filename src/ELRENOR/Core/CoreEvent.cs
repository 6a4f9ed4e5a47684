/*
 * The listeners of one event, each with its owner. Invoke walks a snapshot and skips the listeners removed while it
 * runs, so a listener may leave (or remove another) during the call. Adding the same callback twice for the same
 * owner keeps one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ELRENOR.Core
{
    [Serializable]
    public abstract class CoreEvent
    {
        sealed class Listener
        {
            public Delegate callback;
            public object owner;
            public bool removed;
        }

        [NonSerialized]
        readonly List<Listener> listeners = new List<Listener>();

        protected abstract CoreEventSystem System { get; }

        public int ListenerCount => listeners.Count;

        protected void Add(Delegate callback, object owner)
        {
            owner = owner ?? System.CurrentOwner;
            if (listeners.Exists(l => Equals(l.callback, callback) && ReferenceEquals(l.owner, owner)))
            {
                return;
            }
            listeners.Add(new Listener { callback = callback, owner = owner });
            System.Register(owner, this);
        }

        protected void Remove(Delegate callback, object owner)
        {
            int i = listeners.FindIndex(l => Equals(l.callback, callback) && (owner == null || ReferenceEquals(l.owner, owner)));
            if (i >= 0)
            {
                listeners[i].removed = true;
                listeners.RemoveAt(i);
            }
        }

        internal void RemoveOwner(object owner)
        {
            foreach (Listener l in listeners.FindAll(x => ReferenceEquals(x.owner, owner)))
            {
                l.removed = true;
                listeners.Remove(l);
            }
        }

        protected void Raise(Action<Delegate> call)
        {
            foreach (Listener l in listeners.ToArray())
            {
                if (l.removed)
                {
                    continue;
                }
                try
                {
                    call(l.callback);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
