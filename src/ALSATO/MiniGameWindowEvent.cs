/*
 * A serializable GameEvent type whose argument is a MiniGameWindow.
 */
using System;
using ELRENOR;
using ALSATO.MiniGames;

namespace ALSATO
{
    [Serializable]
    public class MiniGameWindowEvent : GameEvent<MiniGameWindow>
    {
    }
}
