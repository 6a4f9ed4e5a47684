/*
 * A level step that gets ready when the level starts (Allocate, before any step runs) and is released when the
 * level's steps are done (Dispose).
 */
using System;

namespace ALSATO.LevelScheduling
{
    public abstract class LevelStepWithResources : LevelStep, IDisposable
    {
        public abstract void Allocate(LevelScheduler scheduler, Level level);

        public abstract void Dispose();
    }
}
