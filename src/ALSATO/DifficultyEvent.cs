/*
 * A serializable game event type that carries a GameDifficulty value.
 */
using System;
using ELRENOR;

namespace ALSATO
{
    [Serializable]
    public class DifficultyEvent : GameEvent<GameDifficulty>
    {
    }
}
