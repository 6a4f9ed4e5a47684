/*
 * Forms the base of the character states. timeInState is reset in begin and grows in update in
 * milliseconds. ShouldUpdate pauses updates while a cinematic plays, unless the subclass sets
 * updateInStory.
 */
using ALSATO.LevelScheduling;
using ELRENOR;
using ELRENOR.Core;
using Prime31.StateKit;

namespace ALSATO.States
{
    /// <summary>
    /// factors state logic out of ChartacterBehaviour
    /// </summary>
    public abstract class CharacterState : SKMonoState<CharacterBehaviour>
    {
        protected float timeInState = 0f;

        public abstract void OnSelected();

        public abstract void OnDeselected();

        protected virtual bool updateInStory => false;

        public override void begin()
        {
            timeInState = 0f;
        }

        protected override bool ShouldUpdate()
        {
            return base.ShouldUpdate() && (updateInStory || !LevelScheduler.Instance.IsPlayingCinematic());
        }

        public override void update(float deltaTime)
        {
            // deltaTime is in seconds and is stored as milliseconds, so a 0.016 s frame adds 16.
            timeInState += deltaTime * 1000f;
        }
    }
}
