/*
 * A serializable GameEvent specialised to carry a StationaryCheckoutData argument.
 */
using System;
using ELRENOR;

namespace ALSATO
{
    [Serializable]
    public class StationaryCheckoutEvent : GameEvent<StationaryCheckoutData>
    {
    }
}
