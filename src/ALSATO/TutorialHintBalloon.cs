/*
 * On opening, raises the generic tutorial-balloon event and a hint event carrying its button name;
 * on closing, raises its event after the base close.
 */
namespace ALSATO
{
    using UnityEngine;
    using static ELRENOR.GameEventSystem;

    public class TutorialHintBalloon : DialogBalloon
    {
        [HideInInspector] public string hintButtonName;

        private void OnOpened()
        {
            base.OnOpened();
            Events.tutorialBalloonOpened.Invoke();
            Events.tutorialHintBalloonOpened.Invoke(hintButtonName);
        }

        public override void Close()
        {
            base.Close();
            Events.tutorialBalloonClosed.Invoke();
        }
    }
}
