/*
 * A serializable game event type that carries FollowPointsEventParams values.
 */
using System;
using ELRENOR;

namespace ALSATO
{
    [Serializable]
    public class FollowPointsEvent : GameEvent<FollowPointsEventParams>
    {
    }
}
