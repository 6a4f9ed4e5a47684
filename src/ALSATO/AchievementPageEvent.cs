/*
 * A serializable GameEvent whose listeners receive an int.
 */
using System;
using ELRENOR;

namespace ALSATO
{
    [Serializable]
    public class AchievementPageEvent : GameEvent<int>
    {
    }
}
