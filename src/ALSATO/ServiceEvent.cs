/*
 * A serializable game event whose listeners receive the Service concerned.
 */
using System;
using ELRENOR;

namespace ALSATO
{
    [Serializable]
    public class ServiceEvent : GameEvent<Service>
    {
    }
}
