/*
 * Yield instructions that wait until a game event is raised after their creation (or their last ResetEvent).
 * The listener belongs to the owner given; Dispose removes it. CancelWait ends the wait at once.
 */
using System;
using UnityEngine;

namespace ELRENOR
{
    public class WaitForEvent : CustomYieldInstruction, IDisposable
    {
        readonly GameEvent gameEvent;
        readonly object owner;
        bool raised;

        public WaitForEvent(GameEvent gameEvent, object owner)
        {
            this.gameEvent = gameEvent;
            this.owner = owner;
            gameEvent.AddListener(OnEvent, owner);
        }

        void OnEvent() => raised = true;

        public override bool keepWaiting => !raised;

        public void ResetEvent() => raised = false;

        public void CancelWait() => raised = true;

        public void Dispose() => gameEvent.RemoveListener(OnEvent, owner);
    }

    public class WaitForEvent<TEvent, T> : CustomYieldInstruction, IDisposable where TEvent : GameEvent<T>
    {
        readonly TEvent gameEvent;
        readonly object owner;
        bool raised;

        public WaitForEvent(TEvent gameEvent, object owner)
        {
            this.gameEvent = gameEvent;
            this.owner = owner;
            gameEvent.AddListener(OnEvent, owner);
        }

        // The payload of the last event received.
        public T Value { get; private set; }

        void OnEvent(T payload)
        {
            Value = payload;
            raised = true;
        }

        public override bool keepWaiting => !raised;

        public void ResetEvent() => raised = false;

        public void CancelWait() => raised = true;

        public void Dispose() => gameEvent.RemoveListener(OnEvent, owner);
    }
}
