/*
 * Sets frame rate, vsync and a saved quality level, and can pick that level automatically by
 * measuring frame rate in play. While probing, the frame cap is lifted and ProbeQuality averages
 * the frame rate over fixed real-time windows. It steps the quality down below minFPS or up above
 * maxFPS, until the level stops changing or would return to the level tried before; it then keeps
 * that level and restores the normal frame cap. Probing waits until enough customers are active
 * and pauses when a level is cleared. Static cheat entries change anti-aliasing, resolution, frame
 * rate and quality, and print memory reports from a static list of trackers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;
using UnityEngine.Profiling;

namespace ALSATO
{
    public class PerformanceManager : AutoSingleton<PerformanceManager>
    {
        /// <summary>
        /// Frame cap applied once probing is off.
        /// </summary>
        [SerializeField] private int targetFrameRate = 60;
        [SerializeField] private int handheldFrameRate = 30;
        [SerializeField] private int vSyncCount = 2;
        /// <summary>
        /// Length of each frame-rate sample, in real-time seconds.
        /// </summary>
        [SerializeField] private float probeDuration = 10f;
        /// <summary>
        /// Below minFPS the quality steps down and above maxFPS it steps up; between them the level
        /// is kept and probing ends.
        /// </summary>
        [SerializeField] private int minFPS = 27;
        [SerializeField] private int maxFPS = 45;
        /// <summary>
        /// Probing stays paused until at least this many customers are active.
        /// </summary>
        [SerializeField] private int minimumCustomerToStartProbing = 3;

        /// <summary>
        /// Screen resolution captured by the first SetResolution call and used for its aspect
        /// ratio.
        /// </summary>
        private static Resolution? originalResolution;
        private static float originalRatio;
        /// <summary>
        /// Overwritten with the screen height in Awake, for SetOriginalResolution.
        /// </summary>
        private static int defaultHeigth = 1080;
        /// <summary>
        /// Quality level stored under the key Quality, defaulting to 2.
        /// </summary>
        private static readonly SavedQuality currentQuality = new SavedQuality();
        /// <summary>
        /// Stored under QualityProbing with a default of true; Awake starts a probe whenever it is
        /// set.
        /// </summary>
        private static readonly SavedBool _isProbing = new SavedBool("QualityProbing", true);
        /// <summary>
        /// Memory trackers reported by MemoryReport, kept in a static list across instances.
        /// </summary>
        private static readonly List<Tracker> trackList = new List<Tracker>(5);

        /// <summary>
        /// Set while samples must not be taken: before enough customers are active and after a
        /// level is cleared.
        /// </summary>
        private bool pauseQualityProbing;

        public static int MaxQuality
        {
            // Quality levels are indices 0 to Length - 1 of the quality table.
            get { return ScriptableObjectSingleton<GameQualityManager>.Instance.gameQualities.Length - 1; }
        }

        public static int CurrentQuality
        {
            get { return currentQuality; }
            set
            {
                // Stores the level and, when an instance exists, applies it and raises
                // OnQualitySet.
                currentQuality.Value = value;
                if (Instance)
                {
                    Instance.ApplyQuality();
                }
            }
        }

        public static bool IsProbing
        {
            get { return _isProbing; }
            set
            {
                // The flag is stored before ApplyTargetFrameRate runs, so SetTargetFrameRate no
                // longer raises the rate to 1000.
                _isProbing.Value = value;
                if (!value && Instance)
                {
                    Instance.ApplyTargetFrameRate();
                }
            }
        }

        protected override void Awake()
        {
            DontDestroyOnLoad(gameObject);
            base.Awake();
            defaultHeigth = Screen.height;
            QualitySettings.vSyncCount = vSyncCount;
            // A stored, unfinished probe starts again, paused until customers arrive.
            if (IsProbing)
            {
                SetUpProbing(false);
            }
            else
            {
                ApplyTargetFrameRate();
            }
            ApplyQuality();
        }

        private void SetUpProbing(bool startImmediately)
        {
            // Uncaps the frame rate so the probe measures what the device can reach.
            SetTargetFrameRate(1000);
            using (var context = GameEventSystem.Context(this))
            {
                EventHolder events = context;
                // Each spawn rechecks the active customer count and lifts the pause once it
                // reaches the minimum.
                events.customerSpawned.AddListener((Customer customer) =>
                {
                    if (Singleton<CustomerSpawner>.Instance.activeCustomers.Count >= minimumCustomerToStartProbing)
                    {
                        pauseQualityProbing = false;
                    }
                });
                events.onClearLevel.AddListener(() => { pauseQualityProbing = true; });
            }
            // When called from Awake the probe waits for customers; RetryAutoQuality starts it at
            // once.
            pauseQualityProbing = !startImmediately;
            StartCoroutine(ProbeQuality());
        }

        public static void SetTargetFrameRate(int rate)
        {
            // While probing, any lower rate is raised to 1000, and vsync is always switched off,
            // since Unity ignores targetFrameRate while vsync is on.
            if (IsProbing && rate < 1000)
            {
                rate = 1000;
            }
            Application.targetFrameRate = rate;
            QualitySettings.vSyncCount = 0;
        }

        private void ApplyTargetFrameRate()
        {
            SetTargetFrameRate(targetFrameRate);
        }

        /// <summary>
        /// Calls to this method are removed unless LOGQUALITY is defined.
        /// </summary>
        [System.Diagnostics.Conditional("LOGQUALITY")]
        public static void LogQuality(string txt)
        {
            CheatMessages.Display(txt, 15f);
        }

        private void OnDestroy()
        {
            GameEventSystem.UnregisterFromAllEvents(this);
        }

        private IEnumerator ProbeQuality()
        {
            int? lastQuality = null;
            // Every probe starts from level 2.
            CurrentQuality = 2;
            while (true)
            {
                if (pauseQualityProbing)
                {
                    // While paused, the probe waits one frame at a time.
                    yield return null;
                    continue;
                }

                SetTargetFrameRate(1000);
                int startFrame = Time.frameCount;
                float startTime = Time.realtimeSinceStartup;
                yield return new WaitForSecondsRealtime(probeDuration);
                // A pause during the wait discards the sample.
                if (pauseQualityProbing) continue;

                float elapsed = Time.realtimeSinceStartup - startTime;
                // Average frames per real second, e.g. 300 frames in 10 s gives 30, which keeps
                // the level when minFPS is 27 and maxFPS is 45.
                int fps = (int)((Time.frameCount - startFrame) / elapsed);
                int newQuality = CurrentQuality;
                if (fps < minFPS)
                {
                    if (newQuality > 0) newQuality--;
                }
                else if (fps > maxFPS && newQuality < MaxQuality)
                {
                    newQuality++;
                }

                // No change means the level fits, so probing ends with that level stored.
                if (newQuality == CurrentQuality)
                {
                    IsProbing = false;
                    yield break;
                }

                // Returning to the level tried before this one stops the back-and-forth; e.g.
                // level 2 gives under 27 fps, so 1 is tried, 1 gives over 45, so 2 comes back, and
                // probing settles on 2.
                if (lastQuality == newQuality)
                {
                    CurrentQuality = Mathf.Min(lastQuality.Value, newQuality);
                    IsProbing = false;
                    yield break;
                }

                lastQuality = CurrentQuality;
                CurrentQuality = newQuality;
            }
        }

        private void ApplyQuality()
        {
            ScriptableObjectSingleton<GameQualityManager>.Instance.SetQuality(currentQuality.Value);
            GameEventSystem.Events.OnQualitySet.Invoke(currentQuality.Value);
        }

        public static void SetResolution(int height)
        {
            Resolution current = Screen.currentResolution;
            if (!originalResolution.HasValue)
            {
                originalResolution = current;
            }
            // Width keeps the original aspect ratio, e.g. an original of 2560x1440 and a height of
            // 720 give a width of 1280.
            originalRatio = (float)originalResolution.Value.width / originalResolution.Value.height;
            Screen.SetResolution((int)(originalRatio * height), height, true, originalResolution.Value.refreshRate);
        }

        [CheatFunction(CheatCategory.Perf, false)]
        public static void Set_AntiAliasing_x0()
        {
            QualitySettings.antiAliasing = 0;
        }

        [CheatFunction(CheatCategory.Perf, false)]
        public static void Set_AntiAliasing_x2()
        {
            QualitySettings.antiAliasing = 2;
        }

        [CheatFunction(CheatCategory.Perf, false)]
        public static void Set_AntiAliasing_x4()
        {
            QualitySettings.antiAliasing = 4;
        }

        [CheatFunction(CheatCategory.Perf, false)]
        public static void Set_AntiAliasing_x8()
        {
            QualitySettings.antiAliasing = 8;
        }

        [CheatFunction(CheatCategory.Perf, false)]
        public static void Set_720p()
        {
            SetResolution(720);
        }

        [CheatFunction(CheatCategory.Perf, false)]
        public static void Set_1080p()
        {
            SetResolution(1080);
        }

        [CheatFunction(CheatCategory.Perf, false)]
        public static void SetOriginalResolution()
        {
            SetResolution(defaultHeigth);
        }

        [CheatFunction(CheatCategory.Perf, false)]
        public static void FPS_30()
        {
            SetTargetFrameRate(30);
            // Set after SetTargetFrameRate, because that call turns vsync off.
            QualitySettings.vSyncCount = 2;
        }

        [CheatFunction(CheatCategory.Perf, false)]
        public static void FPS_60()
        {
            SetTargetFrameRate(60);
            QualitySettings.vSyncCount = 0;
        }

        public static string ShowQuality()
        {
            return "Quality = " + CurrentQuality + (IsProbing ? " (Probing)" : "");
        }

        public static string MinFPS()
        {
            return "MinFPS : " + (Instance ? Instance.minFPS.ToString() : "?");
        }

        [CheatFunction(CheatCategory.Perf, true, CustomMenuDisplay = "MinFPS")]
        public static void SetMinFPS(int fps)
        {
            if (Instance)
            {
                Instance.minFPS = fps;
            }
        }

        [CheatFunction(CheatCategory.Perf, true, CustomMenuDisplay = "MaxFPS")]
        public static void SetMaxFPS(int fps)
        {
            if (Instance)
            {
                Instance.maxFPS = fps;
            }
        }

        public static string MaxFPS()
        {
            return "MaxFPS : " + (Instance ? Instance.maxFPS.ToString() : "?");
        }

        [CheatFunction(CheatCategory.Perf, true, CustomMenuDisplay = "ShowQuality")]
        public static void RetryAutoQuality()
        {
            // A probe already running is left alone with a message.
            if (IsProbing)
            {
                CheatMessages.Display(StringExtensions.InRed("Already probing quality"), 0f);
                return;
            }
            IsProbing = true;
            // Without an instance, only the stored flag changes, and the next Awake starts the
            // probe.
            if (Instance)
            {
                Instance.SetUpProbing(true);
            }
        }

        public static string Framerate()
        {
            return "Target Framerate " + StringExtensions.InColor(Application.targetFrameRate.ToString("0.0"), Color.blue);
        }

        [CheatFunction(CheatCategory.Perf, true, CustomMenuDisplay = "Framerate")]
        private static void TargetFramerate(int rate)
        {
            SetTargetFrameRate(rate);
        }

        public static void UserSetQuality(bool value)
        {
            IsProbing = false;
            // Probing is stopped first, then the level is set: true means the highest level, false
            // means 0.
            CurrentQuality = value ? MaxQuality : 0;
        }

        public static void UserSetQuality(float value)
        {
            IsProbing = false;
            // The float is truncated, e.g. 1.9 gives level 1.
            CurrentQuality = (int)value;
        }

        public static bool IsHD()
        {
            return CurrentQuality == MaxQuality;
        }

        [CheatFunction(CheatCategory.Perf, true)]
        public static void MemoryReport()
        {
            if (Instance)
            {
                Instance.StartReport();
            }
        }

        [CheatFunction(CheatCategory.Perf, true)]
        public static void MemoryTrackerAdd(string objectType)
        {
            if (Instance)
            {
                Instance.AddTracker(objectType);
            }
        }

        [CheatFunction(CheatCategory.Perf, true)]
        public static void MemoryTrackerRemove(string name)
        {
            if (Instance)
            {
                Instance.RemoveTracker(name);
            }
        }

        private void RemoveTracker(string trackerName)
        {
            // Iterates backwards so RemoveAt skips nothing; every tracker with that name is
            // removed.
            for (var i = trackList.Count; --i >= 0;)
            {
                if (trackList[i].name == trackerName)
                {
                    trackList.RemoveAt(i);
                }
            }
        }

        private static Tracker GetTracker(string objectTypeName)
        {
            if (string.IsNullOrEmpty(objectTypeName))
            {
                return null;
            }
            // Type.GetType needs a namespace-qualified name, and an assembly-qualified one for
            // types outside the calling assembly.
            Type objectType = Type.GetType(objectTypeName);
            if (objectType == null)
            {
                throw new Exception("Found no type named " + objectTypeName + " try fullname like in " + typeof(PerformanceManager).FullName);
            }
            // TypeTracker<T> requires a UnityEngine.Object, so this check reports a clear message
            // where MakeGenericType would otherwise throw.
            if (!objectType.DerivesFrom(typeof(UnityEngine.Object)))
            {
                throw new Exception("Type " + objectTypeName + " does not derive from " + typeof(UnityEngine.Object).AssemblyQualifiedName);
            }
            Type trackerType = typeof(TypeTracker<>).MakeGenericType(objectType);
            var constructor = trackerType.GetConstructor(new Type[0]);
            if (constructor == null)
            {
                throw new Exception("Can't find any constructor for " + trackerType.FullName);
            }
            object tracker = constructor.Invoke(new object[0]);
            if (tracker == null)
            {
                throw new Exception("Problem while calling " + trackerType.FullName + " 's constructor");
            }
            return tracker as Tracker;
        }

        private void AddTracker(string objectTypeName)
        {
            // Errors from GetTracker are shown as cheat messages; a null or empty name adds
            // nothing.
            try
            {
                Tracker tracker = GetTracker(objectTypeName);
                if (tracker != null)
                {
                    trackList.Add(tracker);
                }
            }
            catch (Exception e)
            {
                CheatMessages.Display(StringExtensions.InRed(e.Message), 0f);
            }
        }

        private void AddDefaultTrackers()
        {
            // Defaults are added only to an empty list, so trackers added earlier through
            // MemoryTrackerAdd keep the defaults out.
            if (trackList.Any())
            {
                return;
            }
            trackList.Add(new Tracker("Graphic driver", Profiler.GetAllocatedMemoryForGraphicsDriver));
            trackList.Add(new Tracker("Heap", Profiler.GetMonoHeapSizeLong));
            trackList.Add(new Tracker("Used", Profiler.GetMonoUsedSizeLong));
            trackList.Add(new Tracker("Total allocated", Profiler.GetTotalAllocatedMemoryLong));
            trackList.Add(new TypeTracker<GameObject>());
            trackList.Add(new TypeTracker<Texture>());
            trackList.Add(new TypeTracker<AnimationClip>());
            trackList.Add(new TypeTracker<AudioClip>());
        }

        private void StartReport()
        {
            StartCoroutine(InternalMemoryReport());
        }

        private IEnumerator InternalMemoryReport()
        {
            AddDefaultTrackers();
            Tracker.Log("Unloading Unused Assets");
            // Unused assets are unloaded and a forced, blocking full collection runs before the
            // trackers read, so freed memory is not counted.
            yield return Resources.UnloadUnusedAssets();
            Tracker.Log("Collecting garbage");
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced, true);
            foreach (var tracker in trackList)
            {
                tracker.Report();
            }
        }

        private class SavedQuality : SavedPlayerData<int>
        {
            public SavedQuality() : base("Quality", 2, SaveQuality, LoadQuality)
            {
            }

            private static int LoadQuality(string key, int defaultvalue)
            {
                // The level is stored as a string; empty or unparsable text falls back to the
                // default.
                string saved = PlayerPrefs.GetString(key, "");
                if (string.IsNullOrEmpty(saved))
                {
                    return defaultvalue;
                }
                try
                {
                    return int.Parse(saved);
                }
                catch
                {
                    return defaultvalue;
                }
            }

            private static void SaveQuality(string key, int quality)
            {
                PlayerPrefs.SetString(key, quality.ToString());
            }
        }

        private class Tracker
        {
            public string name;
            public Func<long> fetcher;
            public long previousValue;
            public long currentValue;

            public Tracker(string name, Func<long> fetcher)
            {
                this.name = name;
                this.fetcher = fetcher;
                // A null fetcher leaves currentValue at 0; TypeTracker passes null and fills the
                // value itself.
                if (fetcher != null)
                {
                    currentValue = fetcher();
                }
            }

            public static void Log(string s)
            {
                CheatMessages.Display(s, 30f);
                Debug.Log(s);
            }

            public virtual void Report()
            {
                // The delta is measured since the previous report, or since construction for the
                // first one; the sign format prints + or - and the word same for zero.
                previousValue = currentValue;
                currentValue = fetcher();
                Log(string.Format("{0} {1: ### ### ### ###} ({2:+#;-#;same})", name, currentValue, currentValue - previousValue));
            }
        }

        private class TypeTracker<T> : Tracker where T : UnityEngine.Object
        {
            private int previousObjectCount;
            private int currentObjectCount;

            private long GetMemoryUsedBy()
            {
                previousObjectCount = currentObjectCount;
                // FindObjectsOfTypeAll includes loaded assets and inactive objects, not only
                // active scene objects.
                T[] objects = Resources.FindObjectsOfTypeAll<T>();
                long total = 0L;
                // Sorted by name so the written list comes out ordered.
                Array.Sort(objects, (x, y) => string.CompareOrdinal(x.name, y.name));
                foreach (T obj in objects)
                {
                    total += Profiler.GetRuntimeMemorySizeLong(obj);
                }
                // Names go to a file in the parent folder of the console log path, or of
                // persistentDataPath when that is empty, named after the type and stamped with
                // month, day and time; write failures are logged and do not stop the count.
                string folder = Application.consoleLogPath;
                if (string.IsNullOrEmpty(folder))
                {
                    folder = Application.persistentDataPath;
                }
                try
                {
                    folder = folder.Substring(0, folder.LastIndexOf("/", StringComparison.Ordinal));
                    string path = string.Format("{0}/{1}.{2:MM-dd hh-mm-ss}.log", folder, name, DateTime.Now);
                    using (var writer = new System.IO.StreamWriter(path))
                    {
                        foreach (T obj in objects)
                        {
                            writer.WriteLine(obj.name);
                        }
                        Log("Saved log in" + path);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                currentObjectCount = objects.Length;
                return total;
            }

            public TypeTracker() : base(typeof(T).Name, null)
            {
                // The constructor already scans and writes a file; previous and current start
                // equal, so the first report shows the change since creation.
                previousValue = currentValue = GetMemoryUsedBy();
            }

            public override void Report()
            {
                previousValue = currentValue;
                currentValue = GetMemoryUsedBy();
                // Difference in object count between the last two scans.
                long countDelta = currentObjectCount - previousObjectCount;
                Log(string.Format("{0} {1: ### ### ### ###} ({2:+#;-#;same}) ", name, currentValue, currentValue - previousValue)
                    + string.Format("used by {0} ({1:+#;-#;same})", currentObjectCount, countDelta));
            }
        }
    }
}
