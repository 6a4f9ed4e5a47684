/*
 * A serializable GameEvent type whose argument is a MiniGame.
 */
using System;
using ELRENOR;

namespace ALSATO
{
    [Serializable]
    public class MiniGameEvent : GameEvent<MiniGame>
    {
    }
}
