using System;
using System.IO;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>Base of the tests: a fresh engine state and a temporary folder for saved data.</summary>
    public abstract class PlayerTest : IDisposable
    {
        protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

        protected PlayerTest()
        {
            Player.PersistentDataPath = dataPath;
            Player.Reset();
        }

        /// <summary>Starts the program again: the engine forgets everything but the saved data.</summary>
        protected void Restart() => Player.Reset();

        public void Dispose()
        {
            Player.Reset();
            Player.PersistentDataPath = null;
            if (Directory.Exists(dataPath))
            {
                Directory.Delete(dataPath, true);
            }
        }
    }
}
