/*
 * A game event named in data (a field of the EventHolder). Init finds it, Emit raises it, and Listen
 * calls back each time it is raised. For an event with a payload, argument is the payload that Emit
 * sends (the default one when empty), and when set, the only payload Listen answers to.
 */
using System;
using System.Globalization;
using System.Reflection;
using ELRENOR.Core;
using UnityEngine;

namespace ELRENOR
{
    [Serializable]
    public class EventSource
    {
        public string eventName = "";
        public string argument = "";

        [NonSerialized] CoreEvent target;

        public void Init()
        {
            target = typeof(EventHolder).GetField(eventName ?? "")?.GetValue(GameEventSystem.Events) as CoreEvent;
            if (target == null)
            {
                Debug.LogWarning("No game event named " + eventName);
            }
        }

        public void Emit()
        {
            if (target is GameEvent gameEvent)
            {
                gameEvent.Invoke();
            }
            else if (target is IEmitable emitable)
            {
                Typed(nameof(EmitTyped), emitable.PayloadType, new object[0]);
            }
        }

        public void Listen(object owner, Action onRaised)
        {
            Init();
            if (target is GameEvent gameEvent)
            {
                gameEvent.AddListener(() => onRaised(), owner);
            }
            else if (target is IEmitable emitable)
            {
                Typed(nameof(ListenTyped), emitable.PayloadType, new[] { owner, onRaised });
            }
        }

        void Typed(string method, Type payloadType, object[] args)
        {
            GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).MakeGenericMethod(payloadType).Invoke(this, args);
        }

        void EmitTyped<T>()
        {
            bool convertible = typeof(T).IsPrimitive || typeof(T) == typeof(string);
            var payload = string.IsNullOrEmpty(argument) || !convertible ? default(T) : (T)Convert.ChangeType(argument, typeof(T), CultureInfo.InvariantCulture);
            ((GameEvent<T>)target).Invoke(payload);
        }

        void ListenTyped<T>(object owner, Action onRaised)
        {
            ((GameEvent<T>)target).AddListener(payload =>
            {
                if (string.IsNullOrEmpty(argument) || Convert.ToString(payload, CultureInfo.InvariantCulture) == argument)
                {
                    onRaised();
                }
            }, owner);
        }
    }
}
