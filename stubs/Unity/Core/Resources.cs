// Stand-in for Unity's Resources, TextAsset and ScriptableObject. A prefab is a plain text file under
// 001_SRDebugger/Resources naming its root's component classes, one a line; art without a file is a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text => Encoding.UTF8.GetString(data);
        public byte[] bytes => data;
        public long dataSize => data.Length;
        public override string ToString() => text;
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var o = (ScriptableObject)Activator.CreateInstance(type, true);
            o.name = "";
            Life.Call(o, "Awake");
            Life.Call(o, "OnEnable");
            return o;
        }
    }

    /// <summary>
    /// Unlike Unity, whose AnimatorStateInfo properties are read-only, these can be set.
    /// </summary>
    public struct AnimatorStateInfo
    {
        public int fullPathHash { get; set; }
        public int shortNameHash { get; set; }
        public float normalizedTime { get; set; }
        public float length { get; set; }
        public bool IsName(string name) => Animator.StringToHash(name) == shortNameHash || Animator.StringToHash(name) == fullPathHash;
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        /// <summary>
        /// Only enter, update and exit are declared here, while Unity's StateMachineBehaviour also
        /// has OnStateMove, OnStateIK and the state machine enter and exit callbacks.
        /// </summary>
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public static class Resources
    {
        static string root;
        static bool rootSearched;
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly string[] imageExt = { ".png", ".jpg", ".jpeg" };
        static readonly string[] textExt = { ".txt", ".bytes", ".json", ".xml", ".csv", ".html", ".htm", ".yaml" };

        /// The folder Resources.Load reads (<repo>/001_SRDebugger/Resources), found by walking up from the program.
        public static string StandInRoot
        {
            get
            {
                if (!rootSearched)
                {
                    rootSearched = true;
                    for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                    {
                        var p = Path.Combine(d.FullName, "001_SRDebugger", "Resources");
                        if (Directory.Exists(p)) { root = p; break; }
                        if (root == null && Directory.Exists(Path.Combine(d.FullName, "001_SRDebugger"))) root = p;
                    }
                }
                return root;
            }
            set { root = value; rootSearched = true; cache.Clear(); }
        }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            var key = systemTypeInstance.FullName + "|" + path.Replace('\\', '/').ToLowerInvariant();
            if (cache.TryGetValue(key, out var hit) && !Object.IsNull(hit)) return hit;
            var o = LoadUncached(path.Replace('\\', '/'), systemTypeInstance);
            if (!Object.IsNull(o)) cache[key] = o;
            return o;
        }

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static Object[] LoadAll(string path, Type type)
        {
            var dir = FindPath(path, true);
            var r = new List<Object>();
            if (dir != null && Directory.Exists(dir))
                foreach (var f in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal))
                {
                    if (f.EndsWith(".meta")) continue;
                    var rel = Path.Combine(path, Path.GetFileNameWithoutExtension(f)).Replace('\\', '/');
                    var o = Load(rel, type);
                    if (!Object.IsNull(o) && !r.Contains(o)) r.Add(o);
                }
            // When nothing loads for a texture or sprite type, this stub returns one blank
            // placeholder named after the folder's last part, unlike Unity, whose LoadAll gives an
            // empty array.
            if (r.Count == 0 && IsArt(type)) r.Add(Placeholder(type, Path.GetFileName(path.TrimEnd('/'))));
            return r.ToArray();
        }

        /// The stand-in's scenes: the scene file at that path built straight into the active scene (no asset left
        /// behind), each object at its top a root of the scene; its objects wake once all are built, as a loaded scene's do.
        public static void StandInBuildInScene(string path)
        {
            bool outer = Life.BeginBuild();
            try
            {
                var file = Candidates(path.Replace('\\', '/')).Select(f => Assets.BuildPrefab(f, false)).First(g => g != null);
                foreach (var t in file.tr.children.ToArray()) t.SetParent(null, false);
                Object.DestroyImmediate(file);
            }
            finally { if (outer) Life.EndBuild(); }
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Life.FindAll(typeof(T)).Cast<T>().ToArray();
        public static Object[] FindObjectsOfTypeAll(Type type) => Life.FindAll(type).ToArray();
        /// <summary>
        /// Returns an operation already marked done and frees nothing, unlike Unity, whose
        /// UnloadUnusedAssets unloads unreferenced assets over later frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.MarkDone(); return op; }
        /// <summary>
        /// Empty in this stub, unlike Unity, which unloads the given asset from memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }

        static bool IsArt(Type t) => t == typeof(Texture) || t == typeof(Texture2D) || t == typeof(Sprite);
        static Object Placeholder(Type t, string name)
        {
            var tex = Assets.BlankTexture(); tex.name = name;
            return t == typeof(Sprite) ? (Object)Sprite.Blank(tex) : tex;
        }

        /// Finds a file or folder under the root, matching each part of the path without regard to case, as Unity does.
        static string FindPath(string rel, bool directory)
        {
            var dir = StandInRoot;
            if (dir == null || !Directory.Exists(dir)) return null;
            var parts = rel.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < parts.Length; i++)
            {
                bool last = i == parts.Length - 1;
                var entries = last && !directory ? Directory.GetFiles(dir) : Directory.GetDirectories(dir);
                var m = entries.FirstOrDefault(e => Path.GetFileName(e) == parts[i]) ?? entries.FirstOrDefault(e => string.Equals(Path.GetFileName(e), parts[i], StringComparison.OrdinalIgnoreCase));
                if (m == null) return null;
                dir = m;
            }
            return dir;
        }
        static IEnumerable<string> Candidates(string path)
        {
            var exact = FindPath(path, false);
            if (exact != null) yield return exact;
            foreach (var ext in new[] { ".prefab", ".asset" }.Concat(imageExt).Concat(textExt))
            {
                var f = FindPath(path + ext, false);
                if (f != null) yield return f;
            }
        }

        static Object LoadUncached(string path, Type type)
        {
            bool wantsGo = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
            bool any = type == typeof(Object);
            foreach (var file in Candidates(path))
            {
                var ext = Path.GetExtension(file).ToLowerInvariant();
                bool image = imageExt.Contains(ext), text = textExt.Contains(ext);
                if (image && (any || IsArt(type)))
                {
                    var tex = Assets.BlankTexture();
                    tex.LoadImage(File.ReadAllBytes(file));
                    tex.name = Path.GetFileNameWithoutExtension(file);
                    Assets.Track(tex);
                    return type == typeof(Sprite) ? Sprite.Blank(tex) : tex;
                }
                if (text && (any || type == typeof(TextAsset)))
                    return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
                if (!image && !text && (any || wantsGo))
                {
                    var go = Assets.BuildPrefab(file);
                    if (go == null) continue;
                    return type == typeof(GameObject) || any ? go : (Object)go.GetComponent(type);
                }
            }
            // A texture or sprite path with no matching file gives a blank placeholder named after
            // the path's last part in this stub, unlike Unity, whose Load returns null for a
            // missing asset.
            if (IsArt(type)) return Placeholder(type, Path.GetFileName(path));
            return null;
        }

        internal static void Reset() { cache.Clear(); }
    }

    /// The stand-in's asset helpers: blank objects, prefab templates, loaded-asset tracking.
    internal static class Assets
    {
        static readonly List<WeakReference<Object>> loaded = new List<WeakReference<Object>>();
        static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

        internal static Texture2D BlankTexture()
        {
            var t = new Texture2D(2, 2);
            var px = new Color[4];
            for (int i = 0; i < 4; i++) px[i] = Color.clear;
            t.SetPixels(px);
            return t;
        }
        internal static Object Blank(Type t)
        {
            if (t == typeof(Texture2D) || t == typeof(Texture)) return Track(BlankTexture());
            if (t == typeof(Sprite)) return Track(Sprite.Blank(BlankTexture()));
            if (t == typeof(TextAsset)) return new TextAsset("");
            if (typeof(ScriptableObject).IsAssignableFrom(t)) return Track(ScriptableObject.CreateInstance(t));
            if (t.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
            return Track((Object)Activator.CreateInstance(t, true));
        }
        internal static T Track<T>(T o) where T : Object { lock (loaded) loaded.Add(new WeakReference<Object>(o)); return o; }
        internal static IEnumerable<Object> Loaded()
        {
            lock (loaded)
            {
                loaded.RemoveAll(w => !w.TryGetTarget(out var o) || o.destroyed);
                return loaded.Select(w => w.TryGetTarget(out var o) ? o : null).Where(o => o != null).ToList();
            }
        }

        internal static Type FindType(string name)
        {
            lock (typeCache)
            {
                if (typeCache.TryGetValue(name, out var t)) return t;
                var asms = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).OrderBy(a => a.GetName().Name == "Assembly-CSharp" ? 0 : 1).ToArray();
                foreach (var a in asms) { t = a.GetType(name, false); if (t != null) break; }
                if (t == null)
                    foreach (var a in asms)
                    {
                        Type[] types;
                        try { types = a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
                        t = types.FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x));
                        if (t != null) break;
                    }
                return typeCache[name] = t;
            }
        }

        /// A template GameObject (not in the scene, never updated) carrying the listed components, filled.
        internal static GameObject BuildPrefab(string file, bool asset = true)
        {
            string[] lines;
            try { lines = File.ReadAllLines(file); } catch (Exception) { return null; }
            var n = Path.GetFileName(file);
            if (n.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase)) n = n.Substring(0, n.Length - 7);
            var go = new GameObject(n, asset);
            // One build for the whole root, so a later line's references meet the earlier lines' components.
            bool outer = Life.BeginBuild();
            try
            {
                foreach (var raw in lines)
                {
                    var line = raw.Trim();
                    if (line.Length == 0 || line.StartsWith("#") || line.StartsWith("//")) continue;
                    Add(go, line, file);
                }
            }
            finally { if (outer) Life.EndBuild(); }
            return go;
        }

        /// A prefab or parts line: "Class, Class" adds those components to the object, "child/path: Class, Class"
        /// to the child at that path (made when missing); "inactive" among them leaves that object inactive.
        internal static void Add(GameObject go, string line, string source)
        {
            // "[child/path:] Class.member = value": a value of that component (added when missing) that the scene set: a
            // number, an enum member, "x y", "@path" or a path (the object at that path from the root, as the member's type
            // takes it), "none" (a reference left empty: the fill's object for it goes); an event's value is a persistent call.
            var root = go;
            var set = System.Text.RegularExpressions.Regex.Match(line, @"^(?:([^:=]+):)?\s*([\w.]+)\.(\w+) = (.*)$");
            if (set.Success && FindType(set.Groups[2].Value) is Type ct && typeof(Component).IsAssignableFrom(ct))
            {
                var host = set.Groups[1].Success ? Child(go, set.Groups[1].Value.Trim()) : go;
                var c = host.GetComponent(ct) ?? host.AddComponent(ct);
                var name = set.Groups[3].Value;
                System.Reflection.FieldInfo fi = null;
                for (var t = ct; fi == null && t != null; t = t.BaseType)
                    fi = t.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
                var pi = fi == null ? ct.GetProperty(name) : null;
                var vt = fi?.FieldType ?? pi?.PropertyType;
                var value = set.Groups[4].Value.Trim();
                if (vt == null) Debug.LogError(source + ": no field " + name + " on " + ct.Name);
                else if (typeof(Events.UnityEventBase).IsAssignableFrom(vt))
                {
                    // "@path -> Class.Method [argument]": a persistent call of that object's component.
                    var to = value.Substring(1).Split(new[] { " -> " }, 2, StringSplitOptions.None);
                    var call = to[1].Split(new[] { ' ' }, 2);
                    int dot = call[0].LastIndexOf('.');
                    var target = Child(root, to[0]);
                    var tt = FindType(call[0].Substring(0, dot));
                    var ev = (Events.UnityEventBase)fi.GetValue(c) ?? (Events.UnityEventBase)Activator.CreateInstance(fi.FieldType);
                    fi.SetValue(c, ev);
                    var method = call[0].Substring(dot + 1);
                    // An "@path" argument is the object at that path, as the method's parameter takes it.
                    object arg = call.Length > 1 && call[1].StartsWith("@")
                        ? ValueOf(tt.GetMethods().First(m => m.Name == method && m.GetParameters().Length == 1).GetParameters()[0].ParameterType, call[1], root) : call.Length > 1 ? call[1] : null;
                    ev.AddPersistent(target.GetComponent(tt) ?? target.AddComponent(tt), method, arg);
                }
                else
                {
                    object v;
                    if (value == "none")
                    {
                        if ((fi?.GetValue(c) ?? pi.GetValue(c)) is Component made && made.gameObject.name == name) Object.DestroyImmediate(made.gameObject, true);
                        v = null;
                    }
                    else v = ValueOf(vt, value, root);
                    if (fi != null) fi.SetValue(c, v); else pi.SetValue(c, v);
                }
                return;
            }
            int eq = line.IndexOf(" = ", StringComparison.Ordinal), colon = line.IndexOf(':');
            if (eq > 0 && (colon < 0 || eq < colon))
            {
                // "child/path = words": the text that child's Text or InputField shows; "child/path.member = value":
                // that member (a property or a serialized field) of the child's component that has it; an object
                // member's value is the path of another child of the prefab, an asset's the name of its class (a blank one).
                var text = line.Substring(eq + 3);
                var left = line.Substring(0, eq);
                int dot = left.LastIndexOf('.');
                if (dot > left.LastIndexOf('/'))
                {
                    go = Child(go, left.Substring(0, dot));
                    var name = left.Substring(dot + 1).Trim();
                    const System.Reflection.BindingFlags all = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
                    foreach (var c in go.comps)
                        for (var mt0 = c.GetType(); mt0 != null; mt0 = mt0.BaseType)
                        {
                            var p = mt0.GetProperty(name, all);
                            var fi = p == null ? mt0.GetField(name, all) : null;
                            if (p?.CanWrite != true && fi == null) continue;
                            var v = ValueOf(p?.PropertyType ?? fi.FieldType, text, root);
                            if (p != null) p.SetValue(c, v); else fi.SetValue(c, v);
                            return;
                        }
                    Debug.LogError(source + ": no component of " + left + " has " + name);
                    return;
                }
                go = Child(go, left);
                if (go.GetComponent<UI.InputField>() is UI.InputField f) f.text = text;
                else (go.GetComponent<UI.Text>() ?? go.AddComponent<UI.Text>()).text = text;
                return;
            }
            if (colon >= 0)
            {
                go = Child(go, line.Substring(0, colon));
                line = line.Substring(colon + 1);
            }
            foreach (var n in line.Split(',').Select(x => x.Trim()).Where(x => x.Length > 0))
            {
                if (n == "inactive") { go.SetActive(false); continue; }
                var t = FindType(n);
                if (t == null || !typeof(Component).IsAssignableFrom(t)) Debug.LogError(source + ": no component class named " + n);
                else if (go.GetComponent(t) == null) go.AddComponent(t);
            }
        }
        /// A member's value as a prefab line writes it: for an object, the path of another object of the prefab ("@path"
        /// too), as the member's type takes it (a component added when missing); for a list, those on that object's
        /// children; for an asset, the name of its class (a blank one); an enum member, "x y" for a size or position, or a
        /// number, words, true or false.
        static object ValueOf(Type vt, string value, GameObject root)
        {
            if (typeof(GameObject) == vt || typeof(Component).IsAssignableFrom(vt) || vt == typeof(Object))
            {
                var target = Child(root, value.TrimStart('@'));
                return vt == typeof(GameObject) ? target : typeof(Transform).IsAssignableFrom(vt) ? target.transform
                    : (object)target.GetComponents<Component>().FirstOrDefault(x => !(x is Transform) && vt.IsInstanceOfType(x))
                    ?? (typeof(Component).IsAssignableFrom(vt) && !vt.IsAbstract ? target.AddComponent(vt) : null);
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                // A list of components: those on the children of the object at that path, in order.
                var list = (System.Collections.IList)Activator.CreateInstance(vt);
                foreach (var t in Child(root, value.TrimStart('@')).tr.children) if (t.go.GetComponent(vt.GetGenericArguments()[0]) is Component c) list.Add(c);
                return list;
            }
            if (typeof(Object).IsAssignableFrom(vt)) return Blank(typeof(Object).Assembly.GetTypes().FirstOrDefault(t => t.Name == value && vt.IsAssignableFrom(t)));
            if (vt.IsEnum) return Enum.Parse(vt, value, true);
            if (vt == typeof(Vector2))
            {
                var xy = value.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(v => float.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                return new Vector2(xy[0], xy[1]);
            }
            return Convert.ChangeType(value, vt, System.Globalization.CultureInfo.InvariantCulture);
        }
        static GameObject Child(GameObject go, string path)
        {
            foreach (var part in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
            {
                var name = part.Trim();
                if (name.Length == 0) continue;
                var child = go.tr.children.FirstOrDefault(t => t.go.name == name)?.go;
                if (child == null) { child = new GameObject(name, go.isAsset); child.tr.SetParent(go.tr, false); }
                go = child;
            }
            return go;
        }
        static List<(Type type, string line)> parts;
        /// The parts that the missing prefabs gave every object of a class (and its subclasses), read from
        /// Resources/parts.txt: "Class => [child/path:] Class, Class".
        internal static void AddParts(Component c)
        {
            if (parts == null)
            {
                parts = new List<(Type, string)>();
                var f = Resources.StandInRoot == null ? null : Path.Combine(Resources.StandInRoot, "parts.txt");
                if (f != null && File.Exists(f))
                    foreach (var raw in File.ReadAllLines(f))
                    {
                        int arrow = raw.IndexOf("=>", StringComparison.Ordinal);
                        if (raw.TrimStart().StartsWith("#") || arrow < 0) continue;
                        var t = FindType(raw.Substring(0, arrow).Trim());
                        if (t != null) parts.Add((t, raw.Substring(arrow + 2).Trim()));
                    }
            }
            foreach (var (t, line) in parts)
                if (t.IsInstanceOfType(c)) Add(c.gameObject, line, "parts.txt");
        }

        internal static void Reset()
        {
            lock (loaded) loaded.Clear();
            Resources.Reset();
            Texture2D.ResetStatics();
            RenderTexture.active = null;
        }
    }
}
