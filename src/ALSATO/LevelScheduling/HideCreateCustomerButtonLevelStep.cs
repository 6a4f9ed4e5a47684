/*
 * Raises hideCreateCustomerButton and finishes at once, because yield break ends the iterator on
 * its first step.
 */
using ELRENOR;
using System.Collections;

namespace ALSATO.LevelScheduling
{
    public class HideCreateCustomerButtonLevelStep : LevelStep
    {
        public override bool IsGamePlay => true;

        public override IEnumerator Run(LevelScheduler scheduler, Level level)
        {
            GameEventSystem.Events.hideCreateCustomerButton.Invoke();
            yield break;
        }
    }

}
