// Stand-in for UnityEngine.SceneManagement: a scene is the list of prefabs that Resources/BuildSettings.json gives
// for it. At the end of the frame, loading (Single) destroys every root object that is not DontDestroyOnLoad, or
// (Additive) keeps the loaded scenes; it instantiates the scene's prefabs, sends their Awake/OnEnable and raises
// sceneLoaded. Each root object belongs to a scene (the one loading it, else the active one); unloading a scene
// destroys its roots.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal int index;
        internal string sceneName;

        public string name => sceneName;
        public int buildIndex => index;
        public bool isLoaded => SceneManager.loaded.Contains(index);
        /// <summary>
        /// A default Scene value has index 0, so IsValid returns true for it in this stub, unlike
        /// Unity, where a default Scene is not valid.
        /// </summary>
        public bool IsValid() => index >= 0;
        /// <summary>
        /// Gives the scene's name in this stub, unlike Unity, where path is the scene's asset path.
        /// </summary>
        public string path => sceneName;
        public int rootCount => GetRootGameObjects().Length;
        public GameObject[] GetRootGameObjects()
        {
            int i = index;
            return Player.roots.Select(r => r.gameObject).Where(g => g.sceneIndex == i).ToArray();
        }
        public override string ToString() => sceneName;
    }

    public static class SceneManager
    {
        class Entry
        {
            public string name { get; set; }
            public List<string> prefabs { get; set; }
        }

        static List<Entry> scenes;
        // Loads and unloads in the order asked, done at the end of the frame: a build index and a mode, null to unload.
        static readonly List<(int index, LoadSceneMode? mode, AsyncOperation op)> pending = new List<(int, LoadSceneMode?, AsyncOperation)>();
        internal static readonly List<int> loaded = new List<int>();
        static int loadingIndex = -1;
        static Scene active = new Scene { index = -1, sceneName = "" };

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        static List<Entry> Scenes
        {
            get
            {
                if (scenes == null)
                {
                    TextAsset text = Resources.Load<TextAsset>("BuildSettings");
                    scenes = text == null ? new List<Entry>() : JsonSerializer.Deserialize<List<Entry>>(text.text);
                }
                return scenes;
            }
        }

        // The scene that a new root object belongs to: the one being loaded while its objects wake, else the active one.
        internal static int RootScene => loadingIndex >= 0 ? loadingIndex : active.index;

        internal static Scene SceneOf(GameObject root) => GetSceneByBuildIndex(root.sceneIndex);

        public static int sceneCount => loaded.Count;
        public static int sceneCountInBuildSettings => Scenes.Count;

        public static Scene GetSceneAt(int index) => GetSceneByBuildIndex(loaded[index]);

        public static Scene GetActiveScene() => active;

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded)
            {
                return false;
            }
            Scene old = active;
            active = scene;
            activeSceneChanged?.Invoke(old, active);
            return true;
        }

        /// <summary>
        /// Searches the build settings list, so a scene that is not loaded still comes back valid
        /// in this stub, unlike Unity, which searches only loaded scenes.
        /// </summary>
        public static Scene GetSceneByName(string name)
        {
            int i = Scenes.FindIndex(s => s.name == name);
            return new Scene { index = i, sceneName = i < 0 ? null : name };
        }

        /// <summary>
        /// Gives a valid Scene for any index in the build settings, loaded or not, unlike Unity,
        /// which gives a valid Scene only if that scene is loaded.
        /// </summary>
        public static Scene GetSceneByBuildIndex(int buildIndex) => buildIndex >= 0 && buildIndex < Scenes.Count ? new Scene { index = buildIndex, sceneName = Scenes[buildIndex].name } : new Scene { index = -1 };

        public static void LoadScene(string sceneName) => LoadScene(IndexOf(sceneName));
        public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadScene(IndexOf(sceneName), mode);
        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => Queue(sceneBuildIndex, mode);

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(IndexOf(sceneName));
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Queue(IndexOf(sceneName), mode);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => Queue(sceneBuildIndex, LoadSceneMode.Single);

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));

        /// <summary>
        /// Queues the unload even when this is the only loaded scene, unlike Unity, which refuses
        /// to unload the last loaded scene.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene) => scene.isLoaded ? Queue(scene.index, null) : null;

        static AsyncOperation Queue(int index, LoadSceneMode? mode)
        {
            if (index < 0 || index >= Scenes.Count)
            {
                Debug.LogError("Scene with build index " + index + " couldn't be loaded because it is not in the build settings");
                return null;
            }
            var op = new AsyncOperation { done = false };
            pending.Add((index, mode, op));
            return op;
        }

        static int IndexOf(string name)
        {
            int i = Scenes.FindIndex(s => s.name == name);
            if (i < 0)
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
            }
            return i;
        }

        internal static void ProcessPending()
        {
            while (pending.Count > 0)
            {
                var (index, mode, op) = pending[0];
                pending.RemoveAt(0);
                if (mode == null)
                {
                    DestroyRoots(r => r.sceneIndex == index);
                    Unloaded(index);
                }
                else
                {
                    if (mode == LoadSceneMode.Single)
                    {
                        DestroyRoots(r => true);
                        loaded.ToList().ForEach(Unloaded);
                    }
                    Load(index, mode.Value);
                }
                op.Complete();
            }
        }

        static void DestroyRoots(Func<GameObject, bool> owned)
        {
            foreach (Transform r in Player.roots.ToArray())
            {
                if (!r.m_GameObject.dontDestroyOnLoad && owned(r.m_GameObject))
                {
                    Player.DestroyNow(r.m_GameObject);
                }
            }
        }

        static void Unloaded(int index)
        {
            loaded.Remove(index);
            sceneUnloaded?.Invoke(GetSceneByBuildIndex(index));
            if (active.index == index)
            {
                Scene old = active;
                active = loaded.Count > 0 ? GetSceneByBuildIndex(loaded[0]) : new Scene { index = -1, sceneName = "" };
                activeSceneChanged?.Invoke(old, active);
            }
        }

        static void Load(int index, LoadSceneMode mode)
        {
            Scene scene = GetSceneByBuildIndex(index);
            loaded.Add(index);
            var objects = new List<GameObject>();
            foreach (string p in Scenes[index].prefabs ?? new List<string>())
            {
                var prefab = Resources.Load<GameObject>(p);
                if (prefab == null)
                {
                    Debug.LogError("Scene " + scene.name + ": missing prefab " + p);
                    continue;
                }
                GameObject go = Cloner.CloneTree(prefab, new Dictionary<Object, Object>(), false);
                go.sceneIndex = index;
                Player.AddRoot(go.m_Transform);
                objects.Add(go);
            }
            if (mode == LoadSceneMode.Single)
            {
                Time.LevelLoaded();
                SetActiveScene(scene);
            }
            loadingIndex = index;
            try
            {
                foreach (GameObject go in objects)
                {
                    Player.ActivateTree(go);
                }
            }
            finally
            {
                loadingIndex = -1;
            }
            sceneLoaded?.Invoke(scene, mode);
        }

        internal static void Reset()
        {
            pending.Clear();
            loaded.Clear();
            loadingIndex = -1;
            active = new Scene { index = -1, sceneName = "" };
            scenes = null;
        }
    }
}

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction, IWaitable
    {
        internal bool done = true;

        public bool isDone => done;
        /// <summary>
        /// Progress is only 0 or 1 here, and allowSceneActivation and priority are ignored, unlike
        /// Unity, where progress stops at 0.9 while allowSceneActivation is false.
        /// </summary>
        public float progress => done ? 1f : 0f;
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        public event Action<AsyncOperation> completed;

        bool IWaitable.KeepWaiting => !done;

        internal void Complete()
        {
            done = true;
            completed?.Invoke(this);
        }
    }
}
