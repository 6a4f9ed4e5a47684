/*
 * A serializable GameEvent specialised to carry a TrayItemUI argument.
 */
using System;
using ELRENOR;

namespace ALSATO
{
    [Serializable]
    public class TrayItemUIEvent : GameEvent<TrayItemUI>
    {
    }
}
