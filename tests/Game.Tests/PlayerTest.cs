using System;
using System.IO;
using System.Linq;
using ALSATO;
using ELRENOR;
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

        /// <summary>Opens the main scene and closes the main menu that it opens over it.</summary>
        protected static void OpenMainFrameWithoutMenu()
        {
            EndLoadingFades();
            Player.LoadScene(1);
            Player.Wait(0.3f); // the main menu's loading screen fades in
            PopupManager.stack.Last().Close();
            Player.Frame();
        }

        /// <summary>Starts a level as the world map's Play button does, from the main scene; the shop before a shift
        /// has its own tests, so it is skipped unless asked for.</summary>
        protected static void StartLevel(int number, bool skipShop = true)
        {
            PlayerPrefs.SetInt("LDSkipShop", skipShop ? 1 : 0);
            EndLoadingFades();
            Player.LoadScene(1);
            Player.Frame();
            LevelsManifest.StartLevel(Resources.Load<Level>("Levels/Level" + number));
            Player.Frame();
        }

        /// <summary>Starts the program again: the engine forgets everything but the saved data.</summary>
        protected void Restart() => Reset();

        // PopupManager keeps its loading screen's fades across runs and scene loads, so the fades under way are ended
        // first (an ended fade-in may start the fade-out).
        static void EndLoadingFades()
        {
            if (Player.Find("LoadingCanvas") is GameObject loading)
            {
                var image = loading.GetComponent<UnityEngine.UI.Image>();
                for (int i = 0; i < 3 && DG.Tweening.DOTween.Kill(image, true) > 0; i++)
                {
                }
            }
        }

        static void Reset()
        {
            EndLoadingFades();
            Player.Reset();
        }

        public void Dispose()
        {
            Reset();
            Player.PersistentDataPath = null;
            if (Directory.Exists(dataPath))
            {
                Directory.Delete(dataPath, true);
            }
        }
    }
}
