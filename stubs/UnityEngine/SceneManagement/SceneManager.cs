// Stand-in for UnityEngine.SceneManagement: a scene is the list of prefabs that Resources/BuildSettings.json gives
// for it. Loading destroys every root object that is not DontDestroyOnLoad at the end of the frame, instantiates the
// scene's prefabs, sends their Awake/OnEnable and raises sceneLoaded.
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
        public bool isLoaded => index >= 0;
        public bool IsValid() => index >= 0;
        public string path => sceneName;
        public int rootCount => Player.roots.Count;
        public GameObject[] GetRootGameObjects() => Player.roots.Select(r => r.gameObject).ToArray();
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
        static int pending = -1;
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

        public static int sceneCount => 1;
        public static int sceneCountInBuildSettings => Scenes.Count;

        public static Scene GetActiveScene() => active;

        public static bool SetActiveScene(Scene scene) => scene.IsValid();

        public static Scene GetSceneByName(string name)
        {
            int i = Scenes.FindIndex(s => s.name == name);
            return new Scene { index = i, sceneName = i < 0 ? null : name };
        }

        public static Scene GetSceneByBuildIndex(int buildIndex) => buildIndex >= 0 && buildIndex < Scenes.Count ? new Scene { index = buildIndex, sceneName = Scenes[buildIndex].name } : new Scene { index = -1 };

        public static void LoadScene(string sceneName) => LoadScene(IndexOf(sceneName));
        public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadScene(IndexOf(sceneName));
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => LoadScene(sceneBuildIndex);

        public static void LoadScene(int sceneBuildIndex)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= Scenes.Count)
            {
                Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded because it is not in the build settings");
                return;
            }
            pending = sceneBuildIndex;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(IndexOf(sceneName));
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => LoadSceneAsync(IndexOf(sceneName));

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            LoadScene(sceneBuildIndex);
            var op = new AsyncOperation { done = false };
            loading.Add(op);
            return op;
        }

        static readonly List<AsyncOperation> loading = new List<AsyncOperation>();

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
            if (pending < 0)
            {
                return;
            }
            int index = pending;
            pending = -1;
            Scene old = active;
            foreach (Transform r in Player.roots.ToArray())
            {
                if (!r.m_GameObject.dontDestroyOnLoad)
                {
                    Player.DestroyNow(r.m_GameObject);
                }
            }
            if (old.IsValid())
            {
                sceneUnloaded?.Invoke(old);
            }
            active = new Scene { index = index, sceneName = Scenes[index].name };
            var loaded = new List<GameObject>();
            foreach (string p in Scenes[index].prefabs ?? new List<string>())
            {
                var prefab = Resources.Load<GameObject>(p);
                if (prefab == null)
                {
                    Debug.LogError("Scene " + active.name + ": missing prefab " + p);
                    continue;
                }
                GameObject go = Cloner.CloneTree(prefab, new Dictionary<Object, Object>(), false);
                Player.AddRoot(go.m_Transform);
                loaded.Add(go);
            }
            Time.LevelLoaded();
            foreach (GameObject go in loaded)
            {
                Player.ActivateTree(go);
            }
            activeSceneChanged?.Invoke(old, active);
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
            foreach (AsyncOperation op in loading)
            {
                op.Complete();
            }
            loading.Clear();
        }

        internal static void Reset()
        {
            pending = -1;
            active = new Scene { index = -1, sceneName = "" };
            scenes = null;
            loading.Clear();
        }
    }
}

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction, IWaitable
    {
        internal bool done = true;

        public bool isDone => done;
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
