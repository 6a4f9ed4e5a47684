/*
 * A serializable game event type whose payload is the CookerButton given.
 */
using System;
using ELRENOR;

namespace ALSATO
{
    [Serializable]
    public class CookerClicked : GameEvent<CookerButton>
    {
    }
}
