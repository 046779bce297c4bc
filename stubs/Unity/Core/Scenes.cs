// Stand-in for Unity's UnityEngine.SceneManagement: no scene files; a load destroys what is not DontDestroyOnLoad,
// lets the start build the scene's roots (HeadlessPlayer.BuildScene), then raises sceneLoaded and OnLevelWasLoaded.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene : IEquatable<Scene>
    {
        internal int handleValue;
        internal Scene(int h) { handleValue = h; }
        internal static Scene DontDestroy => new Scene(-1);
        public int handle => handleValue;
        public string name => handleValue == -1 ? "DontDestroyOnLoad" : SceneManager.NameOf(handleValue);
        /// <summary>
        /// The path is always built from the name under a fixed Assets/Scenes folder, while Unity
        /// reports the scene asset's real path.
        /// </summary>
        public string path => name == null ? null : "Assets/Scenes/" + name + ".unity";
        public int buildIndex => handleValue == -1 ? -1 : HeadlessPlayer.SceneNames.IndexOf(name);
        public bool isLoaded => handleValue != 0 && (handleValue == -1 || SceneManager.IsLoaded(handleValue));
        public bool IsValid() => handleValue != 0;
        public int rootCount => GetRootGameObjects().Length;
        public GameObject[] GetRootGameObjects() { var me = this; return Life.SceneObjects().Where(g => g.tr.parentTr == null && g.scene == me).ToArray(); }
        public static bool operator ==(Scene a, Scene b) => a.handleValue == b.handleValue;
        public static bool operator !=(Scene a, Scene b) => a.handleValue != b.handleValue;
        public bool Equals(Scene o) => handleValue == o.handleValue;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => handleValue;
    }

    public static class SceneManager
    {
        internal static int activeHandle = 1;
        static int lastHandle = 1;
        static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        static readonly List<(string name, LoadSceneMode mode, SceneLoadOperation op)> pending = new List<(string, LoadSceneMode, SceneLoadOperation)>();

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        internal static string NameOf(int h) => names.TryGetValue(h, out var n) ? n : h == 1 ? (HeadlessPlayer.SceneNames.Count > 0 ? HeadlessPlayer.SceneNames[0] : "") : null;
        internal static bool IsLoaded(int h) => h == activeHandle || names.ContainsKey(h) && loadedAdditive.Contains(h);
        static readonly HashSet<int> loadedAdditive = new HashSet<int>();
        internal static Scene SceneFor(int h) => new Scene(h);

        public static int sceneCount => 1 + loadedAdditive.Count;
        public static int sceneCountInBuildSettings => HeadlessPlayer.SceneNames.Count;
        public static Scene GetActiveScene() => new Scene(activeHandle);
        public static Scene GetSceneByName(string name) => GetActiveScene().name == name ? GetActiveScene() : new Scene(loadedAdditive.FirstOrDefault(h => NameOf(h) == name));
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded || scene.handle == -1) return false;
            var old = GetActiveScene(); activeHandle = scene.handle;
            activeSceneChanged?.Invoke(old, scene);
            return true;
        }

        static string Resolve(string name)
        {
            var list = HeadlessPlayer.SceneNames;
            if (list.Count == 0) return name;
            var hit = list.FirstOrDefault(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase) || n.EndsWith("/" + name, StringComparison.OrdinalIgnoreCase));
            if (hit == null) Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            return hit;
        }
        static string ByIndex(int i)
        {
            var list = HeadlessPlayer.SceneNames;
            if (i >= 0 && i < list.Count) return list[i];
            Debug.LogError("Cannot load scene: Invalid scene with build index: " + i);
            return null;
        }

        /// Loads at the start of the next frame, as Unity does.
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { var n = Resolve(sceneName); if (n != null) pending.Add((n, mode, null)); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { var n = ByIndex(sceneBuildIndex); if (n != null) pending.Add((n, mode, null)); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Async(Resolve(sceneName), mode);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Async(ByIndex(sceneBuildIndex), mode);
        static AsyncOperation Async(string n, LoadSceneMode mode)
        {
            if (n == null) return null;
            var op = new SceneLoadOperation();
            pending.Add((n, mode, op));
            return op;
        }

        internal static void ProcessPending()
        {
            for (int i = 0; i < pending.Count; i++)
            {
                var (name, mode, op) = pending[i];
                if (op != null && !op.allowSceneActivation) { op.ready = true; continue; }
                pending.RemoveAt(i--);
                Load(name, mode);
                op?.MarkDone();
            }
        }

        static void Load(string name, LoadSceneMode mode)
        {
            var old = GetActiveScene();
            if (mode == LoadSceneMode.Single)
            {
                foreach (var g in Life.all.ToArray())
                    if (!g.destroyed && g.tr.parentTr == null && !g.dontDestroy && !g.isAsset) Life.DestroyNow(g);
                try { sceneUnloaded?.Invoke(old); } catch (Exception e) { Debug.LogException(e); }
                // Additive scenes are dropped here without raising sceneUnloaded, while Unity
                // raises it for each scene it unloads.
                foreach (var h in loadedAdditive) names.Remove(h);
                loadedAdditive.Clear();
                names.Remove(old.handle);
            }
            int handle = ++lastHandle;
            names[handle] = name;
            if (mode == LoadSceneMode.Single) { activeHandle = handle; Time.LevelLoaded(); }
            else loadedAdditive.Add(handle);
            var scene = new Scene(handle);
            try { HeadlessPlayer.BuildScene?.Invoke(name); } catch (Exception e) { Debug.LogException(e); }
            if (mode == LoadSceneMode.Single)
                try { activeSceneChanged?.Invoke(old, scene); } catch (Exception e) { Debug.LogException(e); }
            if (sceneLoaded != null)
                foreach (Action<Scene, LoadSceneMode> h in sceneLoaded.GetInvocationList())
                    try { h(scene, mode); } catch (Exception e) { Debug.LogException(e); }
            Life.ApplicationMessage("OnLevelWasLoaded", scene.buildIndex);
        }

        internal static void Reset()
        {
            pending.Clear(); names.Clear(); loadedAdditive.Clear();
            activeHandle = lastHandle = 1;
        }
    }

    internal sealed class SceneLoadOperation : AsyncOperation
    {
        internal bool ready;
        /// <summary>
        /// Progress takes only the values 0, 0.9 and 1, with no gradual rise as Unity reports while
        /// a scene loads.
        /// </summary>
        public override float progress => isDone ? 1f : ready ? 0.9f : 0f;
    }
}
