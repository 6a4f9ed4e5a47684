/*
 * Tutorial prompt balloon. Yes loads and plays the tutorial timeline on the shared director, and
 * no declines. Both raise the dialog-skip event, and opening and closing are announced as events.
 */
namespace ALSATO
{
    using UnityEngine;
    using UnityEngine.Playables;
    using UnityEngine.Timeline;
    using static ELRENOR.GameEventSystem;

    public class TutorialBalloon : DialogBalloon
    {
        [SerializeField] private Vector2 textOffset;
        public TimelineAsset timelineAsset;

        protected override void OnEnable()
        {
            // Fitting waits a twentieth of a second and is looked up by name; the base OnEnable is
            // not called.
            Invoke("FitToText", .05f);
            this.zPosition = zPositionEnum.overCharacter;
            Events.tutorialBalloonOpened.Invoke();
        }

        protected override Vector2 TextOffset()
        {
            return textOffset;
        }

        public void OnYesButtonPressed()
        {
            CineDirectorController.Instance.Director.Stop();
            CineDirectorController.Instance.Director.playableAsset = timelineAsset;
            CineDirectorController.Instance.RebindTracks();
            // The asset is swapped, tracks are rebound, and play then starts 0.15 seconds into the
            // new timeline.
            CineDirectorController.Instance.Director.time = 0.15f;
            CineDirectorController.Instance.Director.Play();

            Events.dialogSkipped.Invoke();
            Events.tutorialStarted.Invoke();
        }

        public void OnNoButtonPressed()
        {
            Events.dialogSkipped.Invoke();
            Events.tutorialNotStarted.Invoke();
        }

        public void Close()
        {
            Events.tutorialBalloonClosed.Invoke();
            base.Close();
        }
    }
}
