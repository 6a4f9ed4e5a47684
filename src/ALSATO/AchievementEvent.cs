/*
 * A serializable GameEvent whose listeners receive a string.
 */
using System;
using ELRENOR;

namespace ALSATO
{
    [Serializable]
    public class AchievementEvent : GameEvent<string>
    {
    }
}
