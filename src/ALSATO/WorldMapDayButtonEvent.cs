/*
 * A serializable GameEvent specialised to carry a WorldMapDayButton_UI argument.
 */
using System;
using ELRENOR;

namespace ALSATO
{
    [Serializable]
    public class WorldMapDayButtonEvent : GameEvent<WorldMapDayButton_UI>
    {
    }
}
