/*
 * A serializable GameEvent specialised to carry an IUpgradable argument.
 */
using System;
using ELRENOR;

namespace ALSATO
{
    [Serializable]
    public class UpgradableEvent : GameEvent<IUpgradable>
    {
    }
}
