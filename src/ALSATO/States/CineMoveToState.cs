/*
 * Moves a character during a cinematic. It counts as arrived as soon as there is no path or no
 * cinematic is playing. Arrived calls end before the base arrival logic.
 */
using ALSATO.LevelScheduling;

namespace ALSATO.States
{
    public class CineMoveToState : MoveToState
    {
        public override void update(float deltaTime)
        {
            if (agentPath == null || !LevelScheduler.Instance.IsPlayingCinematic())
                Arrived();
            else
                base.update(deltaTime);
        }

        protected override void Arrived()
        {
            end();
            base.Arrived();
        }
    }
}
