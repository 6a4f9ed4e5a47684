/*
 * Game-wide events. A listener belongs to the owner given, or else to the owner of the enclosing
 * GameEventSystem.Context, so that UnregisterFromAllEvents(owner) removes it.
 */
using System;
using ELRENOR.Core;

namespace ELRENOR
{
    [Serializable]
    public class GameEvent : CoreEvent
    {
        protected override CoreEventSystem System => GameEventSystem.Instance;

        public void AddListener(CoreAction callback, object owner = null) => Add(callback, owner);

        public void RemoveListener(CoreAction callback, object owner = null) => Remove(callback, owner);

        public void Invoke() => Raise(d => ((CoreAction)d)());
    }

    [Serializable]
    public class GameEvent<T> : CoreEvent, IEmitable
    {
        protected override CoreEventSystem System => GameEventSystem.Instance;

        public Type PayloadType => typeof(T);

        public void AddListener(CoreAction<T> callback, object owner = null) => Add(callback, owner);

        public void RemoveListener(CoreAction<T> callback, object owner = null) => Remove(callback, owner);

        public void Invoke(T payload) => Raise(d => ((CoreAction<T>)d)(payload));
    }
}
