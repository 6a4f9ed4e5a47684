/*
 * The balloon prefabs, and where a dialog balloon's pointer shows its speaker.
 */
using ELRENOR;

namespace ALSATO
{
    public class BalloonParameters : ScriptableObjectSingleton<BalloonParameters>
    {
        public enum BalloonPointer
        {
            Bottom,
            Left,
            Right,
            None
        }

        public DialogBalloon dialogBalloon;
        public Balloon stationBalloon;
        public ServiceBalloon serviceBalloon;
        public ObjectiveBallon objectiveBalloon;
    }
}
