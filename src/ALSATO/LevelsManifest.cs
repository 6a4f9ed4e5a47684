/*
 * Every location of the game and the world map. StartLevel loads the scene of the level's location, where the
 * LevelScheduler plays the level; GotoLocation loads a location without a level. Leaving a level raises levelLeft
 * and onClearLevel first. MainFrame stays loaded: a location's scene is loaded beside it, in place of the location
 * before, and becomes the active scene. The loading screen opens before each load and closes once the location is up,
 * unless it plays a level, whose CloseLoadingScreenLevelStep closes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALSATO.LevelScheduling;
using ELRENOR;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ALSATO
{
    public class LevelsManifest : ScriptableObjectSingleton<LevelsManifest>
    {
        [SerializeField] Location[] locations = new Location[0];
        [SerializeField] Location worldMap;

        const string MainFrameScene = "MainFrame";
        static string sceneToActivate;

        static LevelsManifest()
        {
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                if (scene.name == sceneToActivate)
                {
                    SceneManager.SetActiveScene(scene);
                    if (LevelToStart == null)
                    {
                        GameEventSystem.Events.requestCloseLoadingScreen.Invoke();
                    }
                }
            };
        }

        // The level the next loaded scene plays.
        public static Level LevelToStart { get; private set; }

        public IEnumerable<Location> GetLocations(Func<Location, bool> filter) => filter == null ? locations : locations.Where(filter);

        public Level GetLevelByName(string levelName) => locations.SelectMany(l => l.levelsInLocation).FirstOrDefault(l => l && l.name == levelName);

        public static void StartLevel(Level level)
        {
            GameEventSystem.Events.startingLevelLoad.Invoke(level);
            Load(level.location, level);
        }

        public static void GotoLocation(Location location) => Load(location, null);

        public static void LoadWorldMap() => GotoLocation(Instance.worldMap);

        static void Load(Location location, Level level)
        {
            if (LevelScheduler.Exists())
            {
                GameEventSystem.Events.levelLeft.Invoke();
                GameEventSystem.Events.onClearLevel.Invoke();
            }
            LevelToStart = level;
            GameEventSystem.Events.requestOpenLoadingScreen.Invoke();
            GameEventSystem.Events.startingLocationLoad.Invoke(location);
            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                if (SceneManager.GetSceneAt(i).name != MainFrameScene)
                {
                    SceneManager.UnloadSceneAsync(SceneManager.GetSceneAt(i));
                }
            }
            sceneToActivate = location.sceneName;
            SceneManager.LoadScene(location.sceneName, LoadSceneMode.Additive);
        }
    }
}
