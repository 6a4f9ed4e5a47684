/*
 * A serializable GameEvent specialised to carry a Station argument.
 */
using System;
using ELRENOR;

namespace ALSATO
{
    [Serializable]
    public class StationEvent : GameEvent<Station>
    {
    }
}
