using System;
using ELRENOR;

namespace ALSATO
{
    [Serializable]
    public class MiniGameWindowEvent : GameEvent<MiniGameWindow>
    {
    }
}
