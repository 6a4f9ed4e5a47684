/*
 * The hero works on an objective: its work animation plays while the objective's Work runs, framed by workStarting
 * and workFinished (on which the hero goes on with its next queued state).
 */
using System.Collections;
using ALSATO.StateParams;
using ELRENOR;

namespace ALSATO.States
{
    public class WorkOnObjectiveState : CharacterState
    {
        public override void begin()
        {
            base.begin();
            StartCoroutine(Work(baseParam as WorkOnObjectiveStateParam));
        }

        IEnumerator Work(WorkOnObjectiveStateParam param)
        {
            BaseObjective objective = param.objective;
            TimedAnimation animation = param.timedAnimation;
            GameEventSystem.Events.workStarting.Invoke(objective);
            _context.Character.work = true;
            animation.StartPlayOn(_context.Character, objective.transformCached.position);
            yield return objective.Work(_context);
            yield return animation.Stop(_context.Character);
            _context.Character.work = false;
            GameEventSystem.Events.workFinished.Invoke(objective);
        }

        public override void end()
        {
            base.end();
            _context.Character.work = false;
        }

        public override void OnSelected()
        {
        }

        public override void OnDeselected()
        {
        }
    }
}
