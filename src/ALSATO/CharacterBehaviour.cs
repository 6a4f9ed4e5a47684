/*
 * The behaviour of a character in a level (customer, hero, cinematic character): its speed, its station,
 * and a state machine fed by a queue of state parameters. When the running state hands over (NextState) or
 * the character is idle, the next queued parameter's state is entered.
 */
using System;
using System.Collections.Generic;
using ALSATO.LevelScheduling;
using ELRENOR;
using ELRENOR.Core;
using Prime31.StateKit;
using UnityEngine;

namespace ALSATO
{
    public class CharacterBehaviour : ELRENORMono
    {
        public static class ShowDebug
        {
            public static bool showDebug;
        }

        sealed class IdleState : SKState<CharacterBehaviour>
        {
        }

        [SerializeField] float speed = 2f;
        [SerializeField] RuntimeAnimatorController defaultAnimatorController;

        Character character;
        SKStateMachine<CharacterBehaviour> machine;
        readonly Queue<BaseParam> stateQueue = new Queue<BaseParam>();
        bool updatable = true;

        public float Speed
        {
            get => speed;
            set => speed = value;
        }

        public Station currentStation { get; set; }

        public Character Character => character ? character : (character = GetComponentInChildren<Character>(true));

        protected SKStateMachine<CharacterBehaviour> Machine =>
            machine ?? (machine = new SKStateMachine<CharacterBehaviour>(this, new IdleState()));

        protected virtual void Update()
        {
            if (!updatable || Machine.currentState is IdleState && NextState())
            {
                return;
            }
            Machine.update(LevelScheduler.FloatLevelDeltaTime(this));
        }

        public void EnqueueStateParam(BaseParam param) => stateQueue.Enqueue(param);

        public void ClearStateQueue() => stateQueue.Clear();

        public int StateQueueCount() => stateQueue.Count;

        // Enters the state of the next queued parameter, or goes idle when there is none.
        public bool NextState()
        {
            if (stateQueue.Count > 0)
            {
                Machine.changeState(stateQueue.Dequeue());
                return true;
            }
            if (!(Machine.currentState is IdleState))
            {
                Machine.changeState<IdleState>();
            }
            return false;
        }

        public Type GetCurrentStateType() => Machine.currentState.GetType();

        public void SetUpdatable(bool value) => updatable = value;

        // Overrides the body type's animator controller when set.
        public virtual RuntimeAnimatorController GetDefaultAnimatorController() => defaultAnimatorController;

        public void SetLookAtCamera(bool look)
        {
            Camera camera = PlaneProj.GetMainCamera();
            Character.lookAtTarget = look && camera ? camera.transform.position : (Vector3?)null;
        }
    }
}
