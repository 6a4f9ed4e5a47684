/*
 * Carries a feedback message and the delay before it disappears.
 */
namespace ALSATO
{
    public struct FeedbackSimpleText
    {
        public string text;
        public int delayBeforeDisappear;
    }
}
