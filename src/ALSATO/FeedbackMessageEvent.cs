/*
 * A serializable game event type that carries a FeedbackSimpleText value.
 */
using System;
using ELRENOR;

namespace ALSATO
{
    [Serializable]
    public class FeedbackMessageEvent : GameEvent<FeedbackSimpleText>
    {
    }
}
