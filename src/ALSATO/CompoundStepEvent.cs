/*
 * A serializable game event type that also carries a CompoundAssembler payload.
 */
using System;
using ELRENOR;

namespace ALSATO
{
    [Serializable]
    public class CompoundStepEvent : GameEvent<CompoundAssembler>
    {
    }
}
