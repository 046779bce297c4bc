// Stand-in for Unity's player loop: HeadlessPlayer is the frame loop that the start and the tests drive
// (no window, no rendering); Time advances by a fixed step each frame.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class HeadlessPlayer
    {
        static readonly ConcurrentQueue<Action> mainQueue = new ConcurrentQueue<Action>();
        static Thread mainThread;
        static bool inFrame, initialized;
        internal static bool InEndOfFrame;
        internal static bool InFrame => inFrame;

        /// Seconds each frame advances Time by (default 1/60 s).
        public static float FixedStep { get; set; } = 1f / 60f;
        /// When true the log is kept but not printed.
        public static bool Quiet { get; set; }
        /// Scene names by build index (for LoadScene(int), Scene.buildIndex, Application.loadedLevel).
        public static List<string> SceneNames { get; } = new List<string>();
        /// Called with the scene's name when a scene loads, after the old scene is destroyed and before
        /// sceneLoaded / OnLevelWasLoaded: the start builds that scene's root objects here.
        public static Action<string> BuildScene { get; set; }

        public static bool IsQuitting { get; internal set; }
        public static bool HasQuit { get; internal set; }
        public static int FrameCount => Time.frameCount;

        /// Raised once per frame after Update and coroutines (tweens and other per-frame stand-ins hook here).
        public static event Action FrameUpdate;
        /// Raised by Reset so other stand-ins clear their statics.
        public static event Action OnReset;

        /// Every Debug log entry kept so far (oldest first; the last 20000).
        public static (LogType type, string message)[] LogEntries() => Debug.Snapshot();
        public static void ClearLog() => Debug.Reset();

        /// The active component of that type (or a subclass) whose OnEnable ran last, as a user sees the newest one.
        public static Component LastEnabled(Type type) => Life.LastEnabled(type);

        internal static bool OnMainThread => mainThread == null || Thread.CurrentThread == mainThread;

        /// Thread-safe: runs the action on the frame loop's thread at the start of the next frame.
        public static void RunOnMainThread(Action a) { if (a != null) mainQueue.Enqueue(a); }

        static List<(RuntimeInitializeLoadType type, MethodInfo m)> initMethods;
        static bool afterRan;

        /// Runs the [RuntimeInitializeOnLoadMethod] methods that come before the scene (BeforeSceneLoad and earlier),
        /// once; the start may call it before building the first scene. The first frame calls it if not called,
        /// then runs the AfterSceneLoad ones (the default kind).
        public static void Initialize()
        {
            if (initialized) return;
            initialized = true;
            mainThread ??= Thread.CurrentThread;
            initMethods = FindInitializers();
            foreach (var (_, m) in initMethods.Where(f => f.type != RuntimeInitializeLoadType.AfterSceneLoad).OrderBy(f => f.type == RuntimeInitializeLoadType.BeforeSceneLoad ? 1 : 0))
                Invoke(m);
        }
        static void RunAfterSceneLoad()
        {
            if (afterRan) return;
            afterRan = true;
            foreach (var (_, m) in initMethods.Where(f => f.type == RuntimeInitializeLoadType.AfterSceneLoad)) Invoke(m);
        }
        /// Scans the loaded assemblies that use this one (loading the ones they reference that use it too).
        static List<(RuntimeInitializeLoadType, MethodInfo)> FindInitializers()
        {
            var me = typeof(Object).Assembly;
            var seen = new HashSet<string>();
            var queue = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic));
            var found = new List<(RuntimeInitializeLoadType, MethodInfo)>();
            while (queue.Count > 0)
            {
                var asm = queue.Dequeue();
                if (!seen.Add(asm.FullName)) continue;
                AssemblyName[] refs;
                try { refs = asm.GetReferencedAssemblies(); } catch { continue; }
                if (asm != me && !refs.Any(r => r.Name == me.GetName().Name)) continue;
                foreach (var r in refs)
                    if (!seen.Contains(r.FullName) && !r.Name.StartsWith("System") && !r.Name.StartsWith("Microsoft") && r.Name != "netstandard")
                        try { queue.Enqueue(Assembly.Load(r)); } catch { }
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var t in types)
                    foreach (var m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        RuntimeInitializeOnLoadMethodAttribute a;
                        try { a = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>(); } catch { continue; }
                        if (a != null && m.GetParameters().Length == 0 && !m.ContainsGenericParameters) found.Add((a.loadType, m));
                    }
            }
            return found;
        }
        static void Invoke(MethodInfo m)
        {
            try { m.Invoke(null, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }

        /// Runs one frame: main-thread queue, pending scene load, Start, FixedUpdate, Update, Invoke and coroutines,
        /// FrameUpdate, LateUpdate, end of frame (WaitForEndOfFrame coroutines, pending Destroy, a requested Quit).
        public static void Frame()
        {
            if (inFrame) throw new InvalidOperationException("HeadlessPlayer.Frame is not re-entrant");
            mainThread ??= Thread.CurrentThread;
            inFrame = true;
            try
            {
                Time.Advance(FixedStep);
                Initialize();
                RunAfterSceneLoad();
                for (int n = mainQueue.Count; n > 0 && mainQueue.TryDequeue(out var a); n--)
                    Guard(a);
                SceneManager.ProcessPending();
                Life.StartPhase();
                Life.Phase(Life.Per.Fixed);
                Coroutines.Run(Coroutines.Stage.Fixed);
                Life.Phase(Life.Per.Update);
                Invoker.Run();
                Coroutines.Run(Coroutines.Stage.Normal);
                if (FrameUpdate != null) foreach (Action h in FrameUpdate.GetInvocationList()) Guard(h);
                Life.Phase(Life.Per.Late);
                InEndOfFrame = true;
                Coroutines.Run(Coroutines.Stage.EndOfFrame);
                InEndOfFrame = false;
                Life.ProcessDestroys();
                if (Application.quitRequested) Application.DoQuit();
            }
            finally { inFrame = false; InEndOfFrame = false; }
        }
        static void Guard(Action a) { try { a(); } catch (Exception e) { Debug.LogException(e); } }

        public static void RunFrames(int n) { for (int i = 0; i < n; i++) Frame(); }

        /// Runs frames until done() or the cap; returns done().
        public static bool RunUntil(Func<bool> done, int maxFrames = 10000)
        {
            for (int i = 0; i < maxFrames && !done(); i++) Frame();
            return done();
        }

        /// Runs frames until Application.Quit (or the cap); with realTime each frame lasts FixedStep of wall time.
        public static void RunUntilQuit(int maxFrames = int.MaxValue, bool realTime = true)
        {
            var sw = Stopwatch.StartNew();
            for (long i = 0; i < maxFrames && !HasQuit; i++)
            {
                Frame();
                if (realTime)
                {
                    var ahead = (i + 1) * FixedStep * 1000 - sw.Elapsed.TotalMilliseconds;
                    if (ahead > 1) Thread.Sleep((int)ahead);
                }
            }
        }

        /// For tests: destroys every object, clears queues, resets Time, scenes, Resources caches, Input and Application state.
        public static void Reset()
        {
            Life.Reset();
            Coroutines.Reset();
            Invoker.Reset();
            while (mainQueue.TryDequeue(out _)) { }
            Time.Reset();
            SceneManager.Reset();
            Assets.Reset();
            Input.Reset();
            Application.Reset();
            Debug.Reset();
            IsQuitting = HasQuit = false;
            initialized = afterRan = false;
            mainThread = Thread.CurrentThread;
            if (OnReset != null) foreach (Action h in OnReset.GetInvocationList()) Guard(h);
        }
    }

    public static class Time
    {
        static readonly Stopwatch real = Stopwatch.StartNew();
        public static float timeScale { get; set; } = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float smoothDeltaTime => deltaTime;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// The stand-in's clock: advances with the frames (unscaled), so runs are repeatable.
        public static float realtimeSinceStartup => unscaledTime;
        public static double realtimeSinceStartupAsDouble => unscaledTime;
        public static float fixedDeltaTime { get; set; } = 1f / 60f;
        public static float fixedUnscaledDeltaTime => fixedDeltaTime;
        public static float fixedTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeSinceLevelLoad => time - levelLoadTime;
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        public static float captureFramerate { get; set; }
        static float levelLoadTime;

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            deltaTime = step * timeScale;
            unscaledTime += step;
            time += deltaTime;
            fixedDeltaTime = step;
            fixedTime = time;
        }
        internal static void LevelLoaded() => levelLoadTime = time;
        internal static void Reset()
        {
            timeScale = 1; deltaTime = unscaledDeltaTime = time = unscaledTime = fixedTime = levelLoadTime = 0;
            frameCount = 0; fixedDeltaTime = HeadlessPlayer.FixedStep;
        }
    }
}
