/*
 * A serializable GameEvent specialised to carry an ITickableTip argument.
 */
using System;
using ELRENOR;

namespace ALSATO
{
    [Serializable]
    public class TipEvent : GameEvent<ITickableTip>
    {
    }
}
