/*
 * A first-time-user tip placed in a scene: when enabled it plays its actions one after the other,
 * each waiting for the previous one to finish.
 */
using System.Collections;
using ELRENOR;
using UnityEngine;

namespace ALSATO
{
    public class FTUETip : ELRENORMono
    {
        [SerializeField] FTUE_Action[] actions = new FTUE_Action[0];

        void OnEnable()
        {
            StartCoroutine(PlayActions());
        }

        IEnumerator PlayActions()
        {
            foreach (var action in actions)
            {
                if (action)
                {
                    yield return action.Execute(this);
                }
            }
        }
    }
}
