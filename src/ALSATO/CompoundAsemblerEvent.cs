/*
 * A serializable game event type whose payload is a CompoundAssembler instance.
 */
using System;
using ELRENOR;

namespace ALSATO
{
    [Serializable]
    public class CompoundAsemblerEvent : GameEvent<CompoundAssembler>
    {
    }
}
