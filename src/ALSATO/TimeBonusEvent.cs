/*
 * A serializable GameEvent specialised to carry a TimeBonus argument.
 */
using System;
using ELRENOR;

namespace ALSATO
{
    [Serializable]
    public class TimeBonusEvent : GameEvent<TimeBonus>
    {
    }
}
