// Stand-in for UnityEngine.Application, Screen, SystemInfo and Time. Paths point at the folders copied beside the
// program; OpenURL only logs the link; time follows the player's frames.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
    public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown }
    public enum DeviceType { Unknown, Handheld, Console, Desktop }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        internal static void RaiseLog(string text, LogType type) => logMessageReceived?.Invoke(text, "", type);

        public static bool isPlaying => true;
        /// <summary>
        /// These report fixed values whatever the machine or build, where Unity reads them from the
        /// running player and its settings.
        /// </summary>
        public static bool isEditor => false;
        public static bool isMobilePlatform => false;
        public static bool isFocused => true;
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string productName => "Game";
        public static string companyName => "Company";
        public static string identifier => "com.company.game";
        public static string version => "1.0";
        public static string unityVersion => "2019.4";
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static NetworkReachability internetReachability => NetworkReachability.NotReachable;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static string dataPath => AppContext.BaseDirectory;
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static string consoleLogPath => Path.Combine(persistentDataPath, "Player.log");
        public static string temporaryCachePath => Path.GetTempPath();

        public static string persistentDataPath
        {
            get
            {
                string p = Player.PersistentDataPath ?? Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")
                    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), companyName, productName);
                Directory.CreateDirectory(p);
                return p;
            }
        }

        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);

        public static void Quit() => Debug.Log("Application.Quit");
        /// <summary>
        /// The exit code is dropped and the program keeps running, since Quit only logs; Unity's
        /// Quit ends the player.
        /// </summary>
        public static void Quit(int exitCode) => Quit();
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static float dpi => 96f;
        public static bool fullScreen { get; set; }
        public static int sleepTimeout { get; set; }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static Rect safeArea => new Rect(0, 0, width, height);
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static Resolution[] resolutions => new[] { currentResolution };

        public static void SetResolution(int w, int h, bool fullscreen, int preferredRefreshRate = 0)
        {
            // The new size takes effect at once here; in Unity a resolution switch happens only
            // after the current frame has ended.
            width = w;
            height = h;
            fullScreen = fullscreen;
            foreach (Canvas canvas in Player.FindObjects(typeof(Canvas), true))
            {
                canvas.FitScreen(); // screen canvases follow the screen's new size
            }
        }

        internal static void Reset()
        {
            width = 1920;
            height = 1080;
        }
    }

    public static class SystemInfo
    {
        public static DeviceType deviceType => DeviceType.Desktop;
        public static string deviceModel => "Stand-in";
        public static string deviceName => "Stand-in";
        public static string deviceUniqueIdentifier => "stand-in-device";
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static int systemMemorySize => 4096;
        public static int graphicsMemorySize => 1024;
        public static int processorCount => Environment.ProcessorCount;
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Real time since startup, smoothed delta time and fixed time all copy the frame clock
        /// here, not a wall clock, a smoothed value or a time advanced in fixed steps as in Unity.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static float timeSinceLevelLoad => time - levelLoadTime;
        public static float smoothDeltaTime => deltaTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime => time;
        public static float maximumDeltaTime { get; set; } = 0.3333f;
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        static float levelLoadTime;

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            unscaledTime += step;
            // deltaTime is not capped by maximumDeltaTime here, unlike Unity.
            deltaTime = step * timeScale;
            time += deltaTime;
        }

        internal static void LevelLoaded() => levelLoadTime = time;

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = levelLoadTime = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }
}
