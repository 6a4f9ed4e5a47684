// Stand-in only API (no engine counterpart): plays the engine's part. It keeps the scene's objects, sends the
// lifecycle messages, runs frames of a fixed step scaled by Time.timeScale, injects pointer input and reports what
// is on screen. Used by host/ and the tests; the game never calls it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Player
    {
        public static float FrameStep = 1f / 30f;
        public static int Seed;
        public static bool LogToConsole;
        public static string PersistentDataPath;
        public static readonly List<string> Logs = new List<string>();

        internal static readonly List<Transform> roots = new List<Transform>();
        internal static readonly List<Object> liveAssets = new List<Object>();
        internal static event Action ResetHooks;
        internal static event Action Systems;
        static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();

        // --- scene registry ---

        internal static void AddRoot(Transform t)
        {
            if (!roots.Contains(t))
            {
                roots.Add(t);
                if (t.m_GameObject.sceneIndex < 0)
                {
                    t.m_GameObject.sceneIndex = SceneManagement.SceneManager.RootScene;
                }
            }
        }

        internal static void RemoveRoot(Transform t) => roots.Remove(t);

        internal static IEnumerable<GameObject> AllLiveObjects()
        {
            foreach (Transform r in roots.ToArray())
            {
                foreach (Transform t in r.SelfAndDescendants())
                {
                    if (!t.m_GameObject.destroyed)
                    {
                        yield return t.m_GameObject;
                    }
                }
            }
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            if (typeof(GameObject).IsAssignableFrom(type))
            {
                return AllLiveObjects().Where(g => includeInactive || g.activeInHierarchy).ToList();
            }
            if (typeof(Component).IsAssignableFrom(type) || type.IsInterface)
            {
                return AllLiveObjects().Where(g => includeInactive || g.activeInHierarchy)
                    .SelectMany(g => g.components).Where(c => type.IsInstanceOfType(c) && !c.destroyed).Cast<Object>().ToList();
            }
            return liveAssets.Where(a => type.IsInstanceOfType(a) && !a.destroyed).ToList();
        }

        internal static GameObject FindByPath(string path, bool suffix)
        {
            string p = path.Trim().TrimStart('/');
            if (!path.StartsWith("/") && !p.Contains("/"))
            {
                return AllLiveObjects().FirstOrDefault(g => g.activeInHierarchy && g.m_Name == p);
            }
            string[] parts = p.Split('/');
            foreach (Transform r in roots.ToArray())
            {
                if (r.m_GameObject.m_Name == parts[0] && r.m_GameObject.activeInHierarchy)
                {
                    Transform t = r.Find(string.Join("/", parts.Skip(1)));
                    if (t != null && t.m_GameObject.activeInHierarchy)
                    {
                        return t.m_GameObject;
                    }
                }
            }
            return suffix ? AllLiveObjects().FirstOrDefault(g => g.activeInHierarchy && ("/" + PathOf(g)).EndsWith("/" + p)) : null;
        }

        public static string PathOf(GameObject go)
        {
            var names = new List<string>();
            for (Transform t = go.transform; t != null; t = t.m_Parent)
            {
                names.Insert(0, t.m_GameObject.m_Name);
            }
            return string.Join("/", names);
        }

        // --- lifecycle ---

        internal static void Awaken(Component c)
        {
            if (c.awoken || c.destroyed)
            {
                return;
            }
            c.awoken = true;
            Messages.Send(c, "Awake");
            if (c is Behaviour b && b.m_Enabled && c.m_GameObject.live && !c.destroyed)
            {
                Messages.Send(c, "OnEnable");
            }
        }

        internal static void AwakenAsset(Object asset)
        {
            liveAssets.Add(asset);
            Messages.Send(asset, "Awake");
            Messages.Send(asset, "OnEnable");
        }

        internal static void Enable(Behaviour b)
        {
            if (!b.awoken)
            {
                Awaken(b);
                return;
            }
            Messages.Send(b, "OnEnable");
        }

        internal static void Disable(Behaviour b)
        {
            Messages.Send(b, "OnDisable");
        }

        internal static void ChangeActivation(Transform t, Action mutate)
        {
            List<Transform> tree = t.SelfAndDescendants().ToList();
            List<bool> before = tree.Select(x => x.m_GameObject.live).ToList();
            mutate();
            for (int i = 0; i < tree.Count; i++)
            {
                GameObject go = tree[i].m_GameObject;
                bool now = go.live;
                if (now && !before[i])
                {
                    foreach (Component c in go.components.ToArray())
                    {
                        if (!go.live)
                        {
                            break;
                        }
                        if (!c.awoken)
                        {
                            Awaken(c);
                        }
                        else if (c is Behaviour b && b.m_Enabled && !c.destroyed)
                        {
                            Messages.Send(c, "OnEnable");
                        }
                    }
                }
                else if (!now && before[i])
                {
                    foreach (Component c in go.components.ToArray())
                    {
                        if (c is Behaviour b && b.m_Enabled && c.awoken && !c.destroyed)
                        {
                            Messages.Send(c, "OnDisable");
                        }
                        if (c is MonoBehaviour mb)
                        {
                            Coroutines.StopAll(mb);
                        }
                    }
                }
            }
        }

        internal static void ActivateTree(GameObject root) => ChangeActivationFromAsset(root.m_Transform);

        static void ChangeActivationFromAsset(Transform t)
        {
            foreach (Transform x in t.SelfAndDescendants().ToList())
            {
                GameObject go = x.m_GameObject;
                foreach (Component c in go.components.ToArray())
                {
                    if (go.live && !c.awoken)
                    {
                        Awaken(c);
                    }
                }
            }
        }

        internal static void ScheduleDestroy(Object obj, float t) => destroyQueue.Add((obj, Time.time + t));

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            switch (obj)
            {
                case GameObject go:
                    List<Transform> tree = go.m_Transform.SelfAndDescendants().ToList();
                    foreach (Transform t in tree)
                    {
                        bool live = t.m_GameObject.live;
                        foreach (Component c in t.m_GameObject.components.ToArray())
                        {
                            if (live && c is Behaviour b && b.m_Enabled && c.awoken && !c.destroyed)
                            {
                                Messages.Send(c, "OnDisable");
                            }
                        }
                    }
                    foreach (Transform t in tree)
                    {
                        foreach (Component c in t.m_GameObject.components.ToArray())
                        {
                            if (c.awoken && !c.destroyed)
                            {
                                Messages.Send(c, "OnDestroy");
                            }
                        }
                    }
                    go.m_Transform.Detach();
                    go.m_Transform.m_Parent = null;
                    foreach (Transform t in tree)
                    {
                        t.m_GameObject.destroyed = true;
                        foreach (Component c in t.m_GameObject.components)
                        {
                            c.destroyed = true;
                            if (c is MonoBehaviour mb)
                            {
                                Coroutines.StopAll(mb);
                                Invokes.Cancel(mb, null);
                            }
                        }
                    }
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c:
                    if (c.m_GameObject.live && c is Behaviour b2 && b2.m_Enabled && c.awoken)
                    {
                        Messages.Send(c, "OnDisable");
                    }
                    if (c.awoken)
                    {
                        Messages.Send(c, "OnDestroy");
                    }
                    c.m_GameObject.components.Remove(c);
                    c.destroyed = true;
                    if (c is MonoBehaviour m)
                    {
                        Coroutines.StopAll(m);
                        Invokes.Cancel(m, null);
                    }
                    break;
                default:
                    if (obj is ScriptableObject)
                    {
                        Messages.Send(obj, "OnDisable");
                        Messages.Send(obj, "OnDestroy");
                    }
                    obj.destroyed = true;
                    liveAssets.Remove(obj);
                    break;
            }
        }

        // --- frames ---

        public static void Frame()
        {
            Time.Advance(FrameStep);
            Input.BeginFrame();
            Pointer.Step();
            List<Behaviour> live = LiveBehaviours();
            foreach (Behaviour b in live)
            {
                if (!b.started && b.awoken && IsRunning(b))
                {
                    b.started = true;
                    object r = Messages.Send(b, "Start");
                    if (r is System.Collections.IEnumerator e && b is MonoBehaviour mb)
                    {
                        mb.StartCoroutine(e);
                    }
                }
            }
            foreach (Behaviour b in live)
            {
                if (b.started && IsRunning(b))
                {
                    // FixedUpdate runs exactly once in each of these frames, between Start and
                    // Update, whereas Unity calls it on its own fixed timestep, so zero or several
                    // times in one rendered frame.
                    Messages.Send(b, "FixedUpdate");
                }
            }
            foreach (Behaviour b in live)
            {
                if (b.started && IsRunning(b))
                {
                    Messages.Send(b, "Update");
                }
            }
            Invokes.Run();
            Coroutines.Run(false);
            Systems?.Invoke();
            foreach (Behaviour b in LiveBehaviours())
            {
                if (b.started && IsRunning(b))
                {
                    Messages.Send(b, "LateUpdate");
                }
            }
            Coroutines.Run(true);
            foreach (var d in destroyQueue.ToArray())
            {
                if (d.time <= Time.time)
                {
                    destroyQueue.Remove(d);
                    if (!d.obj.destroyed)
                    {
                        DestroyNow(d.obj);
                    }
                }
            }
            SceneManagement.SceneManager.ProcessPending();
        }

        static bool IsRunning(Behaviour b) => !b.destroyed && b.m_Enabled && b.m_GameObject.live;

        static List<Behaviour> LiveBehaviours()
        {
            var list = new List<Behaviour>();
            foreach (GameObject go in AllLiveObjects())
            {
                if (go.live)
                {
                    foreach (Component c in go.components)
                    {
                        if (c is Behaviour b && b.m_Enabled)
                        {
                            list.Add(b);
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>Runs frames until the given real (unscaled) time has passed.</summary>
        public static void Wait(float seconds)
        {
            int frames = Mathf.Max(1, (int)Math.Ceiling(seconds / FrameStep - 1e-4));
            for (int i = 0; i < frames; i++)
            {
                Frame();
            }
        }

        /// <summary>Runs frames until the condition holds; false when it did not within the time limit.</summary>
        public static bool WaitUntil(Func<bool> condition, float maxSeconds = 30f)
        {
            for (float t = 0; t < maxSeconds; t += FrameStep)
            {
                if (condition())
                {
                    return true;
                }
                Frame();
            }
            return condition();
        }

        /// <summary>Forgets every object, asset and engine state, as at the start of a new run of the program.</summary>
        public static void Reset()
        {
            foreach (Transform r in roots.ToArray())
            {
                try
                {
                    DestroyNow(r.m_GameObject);
                }
                catch (Exception e)
                {
                    Logs.Add("Exception: " + e.Message);
                }
            }
            roots.Clear();
            destroyQueue.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            foreach (Object a in liveAssets.ToArray())
            {
                Messages.Send(a, "OnDisable"); // unloaded as the program ends
                a.destroyed = true;
            }
            liveAssets.Clear();
            Resources.ClearCache();
            Time.Reset();
            Input.Reset();
            Pointer.Reset();
            // Random is seeded from the fixed Seed on every reset, so repeated runs draw the same
            // numbers, whereas Unity picks a varying seed when a player starts.
            Random.InitState(Seed);
            PlayerPrefs.Reload();
            Screen.Reset();
            SceneManagement.SceneManager.Reset();
            ResetHooks?.Invoke();
            Logs.Clear();
        }

        /// <summary>Loads the scene of that build index at once, as the engine does when the program starts.</summary>
        public static void LoadScene(int index)
        {
            SceneManagement.SceneManager.LoadScene(index);
            SceneManagement.SceneManager.ProcessPending();
        }

        internal static void AddLog(LogType type, string message)
        {
            string line = type == LogType.Log ? message : type + ": " + message;
            Logs.Add(line);
            if (LogToConsole)
            {
                Console.WriteLine(line);
            }
        }

        // --- input ---

        public static GameObject Find(string path) => FindByPath(path, true);

        public static bool Click(string path)
        {
            GameObject go = Find(path);
            if (go == null)
            {
                Debug.LogWarning("click: no active object at " + path);
                return false;
            }
            Click(go);
            return true;
        }

        /// <summary>Where an object is drawn on the screen (the point a click presses), so a tap can press there as a player does.</summary>
        public static Vector2 ScreenPoint(GameObject go) => Pointer.ScreenPosition(go);

        public static void Click(GameObject go)
        {
            Vector2 p = Pointer.ScreenPosition(go);
            Pointer.Press(p, go);
            Frame();
            Pointer.Release(p, go);
            Frame();
        }

        public static void Tap(Vector2 screenPoint)
        {
            GameObject target = Pointer.Raycast(screenPoint);
            Pointer.Press(screenPoint, target);
            Frame();
            Pointer.Release(screenPoint, Pointer.Raycast(screenPoint));
            Frame();
        }

        public static bool Drag(string path, params Vector2[] to)
        {
            GameObject go = Find(path);
            if (go == null)
            {
                Debug.LogWarning("drag: no active object at " + path);
                return false;
            }
            Drag(go, to);
            return true;
        }

        /// <summary>Presses on the object, moves a finger just past the drag threshold, then through each point in turn, and releases at the last.</summary>
        public static void Drag(GameObject go, params Vector2[] to)
        {
            Vector2 from = Pointer.ScreenPosition(go);
            Pointer.Press(from, go);
            Frame();
            Vector2 start = Vector2.MoveTowards(from, to[0], 11f);
            Pointer.Move(start);
            Frame();
            const int steps = 6;
            foreach (Vector2 point in to)
            {
                for (int i = 1; i <= steps; i++)
                {
                    Pointer.Move(Vector2.Lerp(start, point, i / (float)steps));
                    Frame();
                }
                start = point;
            }
            Pointer.Release(start, Pointer.Raycast(start));
            Frame();
        }

        // --- what is on screen ---

        public static string Show()
        {
            var sb = new StringBuilder();
            foreach (Transform r in roots.ToArray())
            {
                if (r.m_GameObject.activeInHierarchy)
                {
                    Describe(r, 0, sb);
                }
            }
            return sb.ToString();
        }

        static void Describe(Transform t, int depth, StringBuilder sb)
        {
            if (t.m_GameObject.GetComponent<Canvas>() is Canvas canvas && !canvas.enabled)
            {
                return;
            }
            sb.Append(' ', depth * 2).Append(t.m_GameObject.m_Name);
            foreach (string d in Descriptions(t.m_GameObject))
            {
                sb.Append(' ').Append(d);
            }
            sb.AppendLine();
            foreach (Transform c in t.m_Children.ToArray())
            {
                if (c.m_GameObject.m_Active)
                {
                    Describe(c, depth + 1, sb);
                }
            }
        }

        // What show and find print of an object: its components' descriptions, disabled ones left out.
        static IEnumerable<string> Descriptions(GameObject go) =>
            go.components.Where(c => !(c is Behaviour b && !b.m_Enabled)).Select(c => c.Describe()).Where(d => d != null);

        public static List<string> FindText(string word)
        {
            var found = new List<string>();
            foreach (GameObject go in AllLiveObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                string text = string.Join(" ", Descriptions(go));
                if (go.m_Name.IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0 || text.IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    Vector2 at = Pointer.ScreenPosition(go);
                    found.Add(PathOf(go) + (text.Length > 0 ? " " + text : "") + FormattableString.Invariant($" at {at.x:0.#} {at.y:0.#}"));
                }
            }
            return found;
        }
    }
}
