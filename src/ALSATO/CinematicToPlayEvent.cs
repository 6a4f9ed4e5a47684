/*
 * A serializable game event type whose payload is a single string.
 */
using System;
using ELRENOR;

namespace ALSATO
{
    [Serializable]
    public class CinematicToPlayEvent : GameEvent<string>
    {
    }
}
