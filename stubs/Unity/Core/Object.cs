// Stand-in for Unity's UnityEngine.Object, GameObject, Component, Behaviour and MonoBehaviour (headless player).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    [Flags] public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        static int nextId;
        internal int instanceId = System.Threading.Interlocked.Increment(ref nextId);
        internal volatile bool destroyed;
        string objName = "";

        internal void Renew() { instanceId = System.Threading.Interlocked.Increment(ref nextId); destroyed = false; }
        public virtual string name { get => objName; set => objName = value ?? ""; }
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() => instanceId;

        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => instanceId;
        public override string ToString() => destroyed ? "null" : name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj, float t = 0f) { if (!IsNull(obj) && !IsAsset(obj)) Life.ScheduleDestroy(obj, t); }
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) { if (!IsNull(obj) && (allowDestroyingAssets || !IsAsset(obj))) Life.DestroyNow(obj); }
        static bool IsAsset(Object o)
        {
            var go = o as GameObject ?? (o as Component)?.go;
            if (go == null || !Life.IsAssetGo(go)) return false;
            Debug.LogError("Destroying assets is not permitted to avoid data loss.");
            return true;
        }
        public static void DontDestroyOnLoad(Object target)
        {
            // Only a root object is kept; on a child the call is ignored, as Unity does.
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null && go.transform.parent != null) Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
            else if (go != null) go.dontDestroy = true;
        }

        // Instantiate: clones a GameObject hierarchy (or the one holding a component), or copies an asset.
        public static Object Instantiate(Object original) => Life.Clone(original, null, false, null, default);
        public static Object Instantiate(Object original, Transform parent) => Life.Clone(original, parent, false, null, default);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Life.Clone(original, parent, instantiateInWorldSpace, null, default);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Life.Clone(original, null, true, position, rotation);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Life.Clone(original, parent, true, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Life.Clone(original, null, false, null, default);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Life.Clone(original, parent, false, null, default);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Life.Clone(original, parent, worldPositionStays, null, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Life.Clone(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Life.Clone(original, parent, true, position, rotation);

        /// Copy of a non-GameObject asset for Instantiate; subclasses holding buffers deepen it.
        internal virtual Object CloneAsset() => (Object)MemberwiseClone();

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => Life.FindLive(type, false).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Life.FindLive(typeof(T), false).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type) => Life.FindLive(type, false).ToArray();
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => (T)Life.FindLive(typeof(T), includeInactive).FirstOrDefault();
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object => Life.FindLive(typeof(T), includeInactive).Cast<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool activeFlag = true;
        internal bool isAsset;          // a Resources template (or its child): never in the scene, never updated
        internal bool dontDestroy;      // on a root: survives scene loads
        internal int sceneHandle;
        internal readonly Transform tr;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            sceneHandle = SceneManager.activeHandle;
            // Each GameObject here gets a RectTransform as its transform, whereas Unity gives a
            // new GameObject a plain Transform unless a UI component calls for a RectTransform.
            tr = new RectTransform();
            tr.go = this;
            comps.Add(tr);
            Life.Register(this);
        }

        public Transform transform => tr;
        public GameObject gameObject => this;
        /// <summary>
        /// Any string can be set as the tag here, while Unity throws for a tag that is not defined
        /// in the tag manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is stored as the layer here, while Unity accepts only 0 to 31 and logs an error
        /// for other values.
        /// </summary>
        public int layer { get; set; }
        public bool isStatic { get; set; }
        /// <summary>
        /// This is a plain string comparison, so an undefined tag just gives false here, while
        /// Unity reports an error for a tag that is not defined.
        /// </summary>
        public bool CompareTag(string t) => tag == t;
        public Scene scene => Life.IsAssetGo(this) ? default : dontDestroyRoot ? Scene.DontDestroy : SceneManager.SceneFor(tr.root.gameObject.sceneHandle);
        bool dontDestroyRoot => tr.root.gameObject.dontDestroy;

        public bool activeSelf => activeFlag;
        public bool activeInHierarchy { get { for (var t = tr; t != null; t = t.parentTr) if (!t.go.activeFlag) return false; return !destroyed; } }
        public void SetActive(bool value)
        {
            if (activeFlag == value || destroyed) return;
            activeFlag = value;
            Life.RefreshTree(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType) => Life.AddComponent(this, componentType);

        public T GetComponent<T>() { foreach (var c in comps) if (c is T t) return t; return default; }
        public Component GetComponent(Type type) { foreach (var c in comps) if (type.IsInstanceOfType(c)) return c; return null; }
        public Component GetComponent(string type) { foreach (var c in comps) if (c.GetType().Name == type) return c; return null; }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() => comps.OfType<T>().ToArray();
        public Component[] GetComponents(Type type) => comps.Where(type.IsInstanceOfType).ToArray();
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(comps.OfType<T>()); }
        public T GetComponentInChildren<T>(bool includeInactive = false) => Tree(includeInactive).SelectMany(g => g.comps.OfType<T>()).FirstOrDefault();
        public Component GetComponentInChildren(Type type, bool includeInactive = false) => Tree(includeInactive).SelectMany(g => g.comps).FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Tree(includeInactive).SelectMany(g => g.comps.OfType<T>()).ToArray();
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public T GetComponentInParent<T>(bool includeInactive = false) { foreach (var g in Up(includeInactive)) foreach (var c in g.comps) if (c is T t) return t; return default; }
        public Component GetComponentInParent(Type type, bool includeInactive = false) => Up(includeInactive).SelectMany(g => g.comps).FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => Up(includeInactive).SelectMany(g => g.comps.OfType<T>()).ToArray();

        internal List<GameObject> Tree(bool includeInactive) { var l = new List<GameObject>(); Collect(l, includeInactive); return l; }
        void Collect(List<GameObject> l, bool inc)
        {
            if (!inc && !activeInHierarchy) return;
            l.Add(this);
            foreach (var ch in tr.children.ToArray()) ch.go.Collect(l, inc);
        }
        IEnumerable<GameObject> Up(bool includeInactive)
        {
            for (var t = tr; t != null; t = t.parentTr)
                if (includeInactive || t.go.activeInHierarchy) yield return t.go;
        }

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            var path = name.TrimStart('/');
            foreach (var g in Life.SceneObjects())
            {
                if (!g.activeInHierarchy) continue;
                if (!path.Contains('/')) { if (g.name == path) return g; continue; }
                if (name.StartsWith("/") && g.tr.parentTr != null) continue;
                var parts = path.Split('/');
                if (g.name != parts[0]) continue;
                var t = g.tr.Find(string.Join("/", parts.Skip(1)));
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        /// <summary>
        /// An undefined tag gives null here, while Unity throws for a tag that is not defined.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Life.SceneObjects().FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Life.SceneObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool any = false;
            foreach (var c in comps.ToArray()) any |= Life.Send(c, methodName, value, true);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, started, enableCalled, pendingBuild;
        internal int order, enableSerial;
        internal Action[] perFrame;

        public GameObject gameObject => go;
        public Transform transform => go?.tr;
        public override string name { get => go != null ? go.name : base.name; set { if (go != null) go.name = value; else base.name = value; } }
        public string tag { get => go.tag; set => go.tag = value; }
        public bool CompareTag(string t) => go.tag == t;

        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public Component GetComponent(string type) => go.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => go.TryGetComponent(out component);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public Component[] GetComponents(Type type) => go.GetComponents(type);
        public void GetComponents<T>(List<T> results) => go.GetComponents(results);
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive = false) => go.GetComponentInChildren(type, includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => go.GetComponentsInChildren(includeInactive, results);
        public T GetComponentInParent<T>(bool includeInactive = false) => go.GetComponentInParent<T>(includeInactive);
        public Component GetComponentInParent(Type type, bool includeInactive = false) => go.GetComponentInParent(type, includeInactive);
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => go.GetComponentsInParent<T>(includeInactive);
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => go.SendMessage(methodName, value, options);

        /// Whether the lifecycle treats this component as enabled (Behaviour.enabled; always for others).
        internal virtual bool LifeEnabled => true;
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;
        public bool enabled
        {
            get => enabledFlag;
            set { if (enabledFlag == value) return; enabledFlag = value; if (!destroyed && go != null) Life.RefreshComponent(this); }
        }
        public bool isActiveAndEnabled => enabledFlag && enableCalled && go != null && go.activeInHierarchy;
        internal override bool LifeEnabled => enabledFlag;
    }

    public class MonoBehaviour : Behaviour
    {
        public bool useGUILayout { get; set; } = true;

        public Coroutine StartCoroutine(IEnumerator routine) => Coroutines.Start(this, routine);
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            var m = Life.FindMethod(GetType(), methodName, value == null ? 0 : 1);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var r = Coroutines.Start(this, (IEnumerator)m.Invoke(this, value == null ? null : new[] { value }));
            if (r != null) r.methodName = methodName;
            return r;
        }
        public void StopCoroutine(Coroutine routine) => Coroutines.Stop(this, routine);
        public void StopCoroutine(IEnumerator routine) => Coroutines.Stop(this, routine);
        public void StopCoroutine(string methodName) => Coroutines.Stop(this, methodName);
        public void StopAllCoroutines() => Coroutines.StopAll(this);

        public void Invoke(string methodName, float time) => Invoker.Add(this, methodName, time, -1);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Invoker.Add(this, methodName, time, repeatRate);
        public void CancelInvoke() => Invoker.Cancel(this, null);
        public void CancelInvoke(string methodName) => Invoker.Cancel(this, methodName);
        public bool IsInvoking() => Invoker.Has(this, null);
        public bool IsInvoking(string methodName) => Invoker.Has(this, methodName);

        public static void print(object message) => Debug.Log(message);
    }
}
