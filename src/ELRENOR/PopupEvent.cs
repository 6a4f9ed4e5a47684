/*
 * A game event whose listeners receive a PopupBaseWindow.
 */
using System;

namespace ELRENOR
{
    [Serializable]
    public class PopupEvent : GameEvent<PopupBaseWindow>
    {
    }
}
