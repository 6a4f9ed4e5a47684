/*
 * A serializable GameEvent type whose argument is a Location.
 */
using System;
using ELRENOR;

namespace ALSATO
{
    [Serializable]
    public class LocationEvent : GameEvent<Location>
    {
    }
}
