/*
 * An objective made of other objectives played one after the other. It starts with the shift,
 * shares its gauge with its members, activates and starts each in turn and waits for it to end:
 * a failed member fails the whole, and the last success ends it with success. progress is the index
 * of the member being played.
 */
using System;
using System.Collections;
using ELRENOR;
using UnityEngine;

namespace ALSATO
{
    public class CompositeObjective : BaseObjective
    {
        [Serializable]
        public class SubObjective
        {
            public BaseObjective objective;
        }

        public SubObjective[] objectivesToComplete = new SubObjective[0];

        [HideInInspector]
        public int progress;

        public override int MaxCount => objectivesToComplete.Length;

        protected override void OnEnable()
        {
            base.OnEnable();
            foreach (var sub in objectivesToComplete)
            {
                sub.objective.isPartOfComposite = true;
            }
            GameEventSystem.Events.startOfShift.AddListener(StartObjective, this);
        }

        public override void StartObjective(Level level)
        {
            Initialize();
            StartCoroutine(PlayMembers(level));
        }

        IEnumerator PlayMembers(Level level)
        {
            for (int i = 0; i < objectivesToComplete.Length; i++)
            {
                progress = i;
                var member = objectivesToComplete[progress].objective;
                member.gauge = gauge;
                member.gameObject.SetActive(true);
                member.StartObjective(level);
                yield return new WaitUntil(() => member.IsFinished);
                if (!member.IsSuccessfull)
                {
                    End(false);
                    yield break;
                }
                SetProgress((i + 1f) / objectivesToComplete.Length);
            }
            End(true);
        }

        public override void End(bool success)
        {
            StopAllCoroutines();
            base.End(success);
        }
    }
}
