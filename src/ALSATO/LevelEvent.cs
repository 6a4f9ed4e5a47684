/*
 * A serializable game event whose payload is a Level.
 */
using System;
using ELRENOR;

namespace ALSATO
{
    [Serializable]
    public class LevelEvent : GameEvent<Level>
    {
    }
}
