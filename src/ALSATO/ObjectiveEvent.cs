/*
 * A concrete, serializable GameEvent whose payload is a BaseObjective.
 */
using System;
using ELRENOR;

namespace ALSATO
{
    [Serializable]
    public class ObjectiveEvent : GameEvent<BaseObjective>
    {
    }
}
