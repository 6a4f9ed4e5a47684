/*
 * A game event carrying a GameButton, as a concrete serializable type.
 */
using System;
using ELRENOR;

namespace ALSATO
{
    [Serializable]
    public class GameButtonEvent : GameEvent<GameButton>
    {
    }
}
