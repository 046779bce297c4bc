// Stand-in for Unity's Application, Screen, Input (nothing pressed unless StandInPress), SystemInfo and their enums.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action quitting;
        public static event Func<bool> wantsToQuit;
        public static event Action<bool> focusChanged;

        /// The platform the scripts see (LinuxPlayer; tests may set another).
        public static RuntimePlatform StandInPlatform { get; set; } = RuntimePlatform.LinuxPlayer;
        /// The URLs OpenURL was asked to open, oldest first.
        public static List<string> StandInOpenedUrls { get; } = new List<string>();
        internal static bool quitRequested;

        public static RuntimePlatform platform => StandInPlatform;
        /// <summary>
        /// These are fixed here: never the editor and always batch mode, whatever the launch,
        /// unlike Unity, which reports how the player was started.
        /// </summary>
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isFocused => true;
        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
        public static bool isBatchMode => true;
        /// <summary>
        /// This has a public setter here, while Unity's Application.version is read-only and comes
        /// from the player settings.
        /// </summary>
        public static string version { get; set; } = "1.0";
        public static string unityVersion => "2020.3.0f1";
        public static string companyName => "TorbeLio";
        public static string productName => "DigitalCharacterSheet";
        public static string identifier => "com.torbelio.digitalcharactersheet";
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>
        /// This is always English here, while Unity reports the operating system's language.
        /// </summary>
        public static SystemLanguage systemLanguage => SystemLanguage.English;

        /// <summary>
        /// When RPGSUITE_DATA is set, it replaces the base folder, an override Unity lacks; on
        /// Linux Unity also puts an extra unity3d folder between the config folder and the company
        /// name.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                var env = Environment.GetEnvironmentVariable("RPGSUITE_DATA");
                var baseDir = string.IsNullOrEmpty(env) ? Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create) : env;
                var p = Path.Combine(baseDir, "TorbeLio", "DigitalCharacterSheet").Replace('\\', '/');
                try { Directory.CreateDirectory(p); } catch { }
                return p;
            }
        }
        public static string dataPath => (Resources.StandInRoot != null ? Path.GetDirectoryName(Resources.StandInRoot) : AppContext.BaseDirectory.TrimEnd('/', '\\')).Replace('\\', '/');
        public static string streamingAssetsPath => dataPath + "/StreamingAssets";
        public static string temporaryCachePath
        {
            get { var p = Path.Combine(Path.GetTempPath(), "TorbeLio", "DigitalCharacterSheet").Replace('\\', '/'); try { Directory.CreateDirectory(p); } catch { } return p; }
        }

        /// <summary>
        /// The URL is only recorded and, unless quiet, printed, whereas Unity hands it to the
        /// system's default application.
        /// </summary>
        public static void OpenURL(string url)
        {
            lock (StandInOpenedUrls) StandInOpenedUrls.Add(url);
            if (!HeadlessPlayer.Quiet) lock (Console.Out) Console.Out.WriteLine("OpenURL: " + url);
        }

        public static void Quit() => Quit(0);
        public static void Quit(int exitCode)
        {
            if (HeadlessPlayer.HasQuit || HeadlessPlayer.IsQuitting) return;
            if (wantsToQuit != null) foreach (Func<bool> f in wantsToQuit.GetInvocationList()) if (!f()) return;
            quitRequested = true;
            if (!HeadlessPlayer.InFrame) DoQuit();
        }
        internal static void DoQuit()
        {
            quitRequested = false;
            HeadlessPlayer.IsQuitting = true;
            try { quitting?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
            Life.ApplicationMessage("OnApplicationQuit");
            foreach (var g in Life.all.ToArray())
                if (!g.destroyed && g.tr.parentTr == null && !g.isAsset) Life.DestroyNow(g);
            HeadlessPlayer.HasQuit = true;
        }

        // Old scene API, kept by Unity and called by the scripts.
        public static void LoadLevel(string name) => SceneManager.LoadScene(name);
        public static void LoadLevel(int index) => SceneManager.LoadScene(index);
        public static AsyncOperation LoadLevelAsync(string name) => SceneManager.LoadSceneAsync(name);
        public static AsyncOperation LoadLevelAsync(int index) => SceneManager.LoadSceneAsync(index);
        public static string loadedLevelName => SceneManager.GetActiveScene().name;
        public static int loadedLevel => SceneManager.GetActiveScene().buildIndex;
        public static int levelCount => HeadlessPlayer.SceneNames.Count;

        internal static void RaiseLog(string message, string stack, LogType type)
        {
            try
            {
                logMessageReceivedThreaded?.Invoke(message, stack, type);
                if (HeadlessPlayer.OnMainThread) logMessageReceived?.Invoke(message, stack, type);
            }
            catch (Exception e) { lock (Console.Out) Console.Out.WriteLine("Exception in a log callback: " + e.Message); }
        }
        internal static void Reset()
        {
            quitRequested = false;
            lock (StandInOpenedUrls) StandInOpenedUrls.Clear();
            StandInPlatform = RuntimePlatform.LinuxPlayer;
            targetFrameRate = -1; runInBackground = false;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }
    }

    public enum SystemLanguage { English = 10 }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

    public static class Screen
    {
        /// <summary>
        /// The screen starts at a fixed 1920x1080 at 96 dpi here, rather than the real display's
        /// values.
        /// </summary>
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static float dpi => 96f;
        public static bool fullScreen { get; set; }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static int sleepTimeout { get; set; }
        public static Rect safeArea => new Rect(0, 0, width, height);
        /// <summary>
        /// The new size applies at once here, while Unity applies a resolution change only after
        /// the current frame ends.
        /// </summary>
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; fullScreen = fullscreen; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32, Delete = 127,
        KeypadEnter = 271, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278,
        End = 279, PageUp = 280, PageDown = 281, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
        RightAlt = 307, LeftAlt = 308, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    /// Nothing is pressed unless the start or a test presses it (StandInPress / StandInRelease).
    public static class Input
    {
        static readonly Dictionary<KeyCode, int> downAt = new Dictionary<KeyCode, int>();
        static readonly Dictionary<KeyCode, int> upAt = new Dictionary<KeyCode, int>();
        static readonly List<Touch> touches = new List<Touch>();
        // A press made now shows as "down" during the next frame (or this one, when made inside a frame's scripts).
        static int NextFrame => HeadlessPlayer.InFrame ? Time.frameCount : Time.frameCount + 1;

        /// <summary>
        /// This has a setter here, while Unity's Input.mousePosition is read-only and follows the
        /// real pointer.
        /// </summary>
        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }
        public static bool mousePresent => true;
        public static bool touchSupported => false;
        public static bool multiTouchEnabled { get; set; }
        public static string inputString { get; set; } = "";
        public static bool anyKey { get { lock (downAt) return downAt.Count > 0; } }
        public static bool anyKeyDown { get { lock (downAt) foreach (var f in downAt.Values) if (f == Time.frameCount) return true; return false; } }
        public static int touchCount { get { lock (touches) return touches.Count; } }
        public static Touch GetTouch(int index) { lock (touches) return touches[index]; }

        public static void StandInPress(KeyCode key) { lock (downAt) { if (!downAt.ContainsKey(key)) downAt[key] = NextFrame; upAt.Remove(key); } }
        public static void StandInRelease(KeyCode key) { lock (downAt) { if (downAt.Remove(key)) upAt[key] = NextFrame; } }
        public static void StandInSetTouches(params Touch[] t) { lock (touches) { touches.Clear(); touches.AddRange(t); } }

        public static bool GetKey(KeyCode key) { lock (downAt) return downAt.TryGetValue(key, out var f) && f <= Time.frameCount; }
        public static bool GetKeyDown(KeyCode key) { lock (downAt) return downAt.TryGetValue(key, out var f) && f == Time.frameCount; }
        public static bool GetKeyUp(KeyCode key) { lock (downAt) return upAt.TryGetValue(key, out var f) && f == Time.frameCount; }
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        /// <summary>
        /// Axes and named buttons always read 0 or false here, while Unity reads them from the
        /// Input Manager.
        /// </summary>
        public static float GetAxis(string axisName) => 0f;
        public static float GetAxisRaw(string axisName) => 0f;
        public static bool GetButton(string buttonName) => false;
        public static bool GetButtonDown(string buttonName) => false;
        public static bool GetButtonUp(string buttonName) => false;

        internal static void Reset()
        {
            lock (downAt) { downAt.Clear(); upAt.Clear(); }
            lock (touches) touches.Clear();
            mousePosition = default; mouseScrollDelta = default; inputString = "";
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => Environment.MachineName.GetHashCode().ToString("x8");
        public static string deviceModel => "Headless";
        public static string deviceName => Environment.MachineName;
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
        public static int processorCount => Environment.ProcessorCount;
        public static string graphicsDeviceName => "Null Device";
    }
}
