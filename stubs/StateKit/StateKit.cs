// Stand-in for Prime31.StateKit as the game customised it: a state machine over a context object whose states
// begin, update and end; SKMonoState runs its coroutines on the context MonoBehaviour and takes a parameter object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Prime31.StateKit
{
    public abstract class SKState<T>
    {
        protected SKStateMachine<T> _machine;
        protected T _context;

        internal void SetMachine(SKStateMachine<T> machine, T context)
        {
            _machine = machine;
            _context = context;
        }

        public virtual void begin()
        {
        }

        public virtual void update(float deltaTime)
        {
        }

        public virtual void end()
        {
        }

        internal virtual bool CanUpdate() => true;

        internal virtual void Ended()
        {
        }
    }

    public abstract class SKMonoState<T> : SKState<T>
    {
        // The parameter the state was entered with: the game's BaseParam (ELRENOR.Core), which the kit cannot name.
        public object baseParam;

        readonly List<Coroutine> coroutines = new List<Coroutine>();

        protected virtual bool ShouldUpdate() => true;

        internal override bool CanUpdate() => ShouldUpdate();

        // The state's coroutines run on the context and stop when the state ends.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            coroutines.RemoveAll(c => c.done);
            Coroutine co = ((MonoBehaviour)(object)_context).StartCoroutine(routine);
            if (co != null)
            {
                coroutines.Add(co);
            }
            return co;
        }

        internal override void Ended()
        {
            foreach (Coroutine co in coroutines)
            {
                co.owner.StopCoroutine(co);
            }
            coroutines.Clear();
        }

        protected static TObject Instantiate<TObject>(TObject original) where TObject : Object => Object.Instantiate(original);
    }

    public class SKStateMachine<T>
    {
        protected T _context;
        readonly Dictionary<Type, SKState<T>> states = new Dictionary<Type, SKState<T>>();

        public event Action onStateChanged;
        public SKState<T> currentState { get; private set; }
        public SKState<T> previousState { get; private set; }
        public float elapsedTimeInState;

        public SKStateMachine(T context, SKState<T> initialState)
        {
            _context = context;
            addState(initialState);
            currentState = initialState;
            currentState.begin();
        }

        public void addState(SKState<T> state)
        {
            state.SetMachine(this, _context);
            states[state.GetType()] = state;
        }

        public void update(float deltaTime)
        {
            elapsedTimeInState += deltaTime;
            if (currentState.CanUpdate())
            {
                currentState.update(deltaTime);
            }
        }

        public R changeState<R>() where R : SKState<T> => (R)ChangeTo(typeof(R), null);

        // Enters the state named by the parameter's stateType (a state with a parameterless constructor is added on
        // first use) and hands it the parameter as baseParam.
        public SKState<T> changeState(object param)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            Type type = (param?.GetType().GetField("stateType", all)?.GetValue(param)
                ?? param?.GetType().GetProperty("stateType", all)?.GetValue(param)) as Type;
            if (type == null)
            {
                throw new ArgumentException("changeState: the parameter names no state type: " + param);
            }
            if (!states.ContainsKey(type) && type.GetConstructor(Type.EmptyTypes) != null && !type.IsAbstract)
            {
                addState((SKState<T>)Activator.CreateInstance(type));
            }
            return ChangeTo(type, param);
        }

        SKState<T> ChangeTo(Type type, object param)
        {
            if (!states.TryGetValue(type, out SKState<T> next))
            {
                throw new InvalidOperationException(GetType() + ": state " + type + " does not exist. Did you forget to add it by calling addState?");
            }
            currentState.end();
            currentState.Ended();
            if (param != null && next is SKMonoState<T> mono)
            {
                mono.baseParam = param;
            }
            previousState = currentState;
            currentState = next;
            elapsedTimeInState = 0f;
            currentState.begin();
            onStateChanged?.Invoke();
            return currentState;
        }
    }
}
