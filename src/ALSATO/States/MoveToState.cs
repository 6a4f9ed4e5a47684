/*
 * A character walks to the point of its MoveToParam, in a straight line on the projected navmesh, at its speed and
 * in level time (the delta time the state machine is updated with). Once there it goes on with its next queued
 * state; subclasses change what arriving does.
 */
using System.Collections.Generic;
using ALSATO.StateParams;
using ELRENOR;
using UnityEngine;

namespace ALSATO.States
{
    public class MoveToState : CharacterState
    {
        protected MoveToParam myParam;
        // The navmesh positions still to reach; null once arrived (or with nowhere to go).
        protected List<Vector3> agentPath;
        AnchorPoint target;
        bool arrived;

        public override void begin()
        {
            base.begin();
            myParam = baseParam as MoveToParam;
            InitPath();
        }

        protected void InitPath()
        {
            arrived = false;
            target = myParam?.GetPoint(_context);
            agentPath = target == null ? null : new List<Vector3> { target.NavMeshPosition };
            if (agentPath != null)
            {
                _context.Character.run = true;
                _context.Character.lookAtTarget = target.WorldPosition;
                OnStartMoving();
            }
        }

        protected virtual void OnStartMoving()
        {
        }

        public override void update(float deltaTime)
        {
            base.update(deltaTime);
            if (agentPath == null)
            {
                if (!arrived)
                {
                    arrived = true;
                    Arrived();
                }
                return;
            }
            PlaneProj proj = Singleton<PlaneProj>.Instance;
            Vector3 position = proj.WorldToNavmesh(_context.transformCached.position);
            Vector3 toGoal = agentPath[0] - position;
            float step = _context.Speed > 0f ? _context.Speed * deltaTime : float.MaxValue;
            if (toGoal.magnitude > step)
            {
                _context.transformCached.position = proj.NavmeshToWorld(position + toGoal.normalized * step);
                return;
            }
            agentPath.RemoveAt(0);
            if (agentPath.Count > 0)
            {
                return;
            }
            agentPath = null;
            arrived = true;
            _context.transformCached.position = target.WorldPosition;
            _context.Character.run = false;
            Arrived();
        }

        public override void end()
        {
            base.end();
            _context.Character.run = false;
        }

        protected virtual void Arrived()
        {
            _context.NextState();
        }

        public override void OnSelected()
        {
        }

        public override void OnDeselected()
        {
        }
    }
}
