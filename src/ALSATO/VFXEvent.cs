/*
 * A serializable GameEvent specialised to carry a VFXPosition argument.
 */
using System;
using ELRENOR;

namespace ALSATO
{
    [Serializable]
    public class VFXEvent : GameEvent<VFXPosition>
    {
    }
}
