/*
 * Hint of the tutorial: points at the button a tutorial balloon asks for (tutorialHintRequested) until the tutorial
 * closes the request.
 */
using ELRENOR;

namespace ALSATO
{
    public class TutorialHint : GameHint
    {
        /// <summary>
        /// Priority 200, above the station hint's 90.
        /// </summary>
        public const int defaultPriority = 200;
        protected GameButton requestedButton;

        public override int Priority => defaultPriority;

        /// <summary>
        /// No delay: the hint is due as soon as a button is requested.
        /// </summary>
        protected override int showHintAtLevelTime => 0;

        protected override void Init(EventHolder events)
        {
            events.tutorialHintRequested.AddListener(callback: OnTutorialHintRequested);
            events.tutorialHintCloseRequest.AddListener(callback: OnTutorialHintCloseRequest);
        }

        protected void OnTutorialHintRequested(GameButton button)
        {
            // Moving to another button hides the current hint first so it can reappear on the new
            // one. Requesting the same button again leaves it shown.
            if (button != requestedButton) HintManager.Instance.RequestHideHint(gameHint: this);
            requestedButton = button;
        }

        protected void OnTutorialHintCloseRequest()
        {
            requestedButton = null;
            // Clearing the button first means WantToShowHint is false once the hint is hidden.
            HintManager.Instance.RequestHideHint(gameHint: this);
        }

        public override bool WantToShowHint()
        {
            // Implicit Unity bool conversion: true only while the requested button is set and not
            // destroyed.
            return requestedButton;
        }

        public override GameButton GetGameButtonHint()
        {
            return requestedButton;
        }

        public override string GetStatusString()
        {
            return "Requested: " + (requestedButton ? requestedButton.name : "none");
        }
    }
}
