// Stand-in for Unity's object lifecycle: AddComponent builds, serialized-reference fill, Instantiate, Destroy,
// lifecycle messages found by name through reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Life
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal static readonly List<Component> live = new List<Component>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<(Object o, float t)> timedDestroy = new List<(Object, float)>();
        const BindingFlags Decl = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static void Register(GameObject g) => all.Add(g);
        internal static bool IsAssetGo(GameObject g) => g.tr.root.go.isAsset;
        internal static bool IsLive(GameObject g) => g != null && !g.destroyed && g.activeInHierarchy && !IsAssetGo(g);
        internal static List<GameObject> SceneObjects() => all.Where(g => !g.destroyed && !IsAssetGo(g)).ToList();
        internal static int RootIndex(Transform t)
        {
            int i = 0;
            foreach (var g in all)
            {
                if (g.tr == t) return i;
                if (g.tr.parentTr == null && !g.destroyed && g.sceneHandle == t.go.sceneHandle) i++;
            }
            return 0;
        }

        internal static void Reset()
        {
            foreach (var g in all.ToArray()) if (g.tr.parentTr == null) { try { DestroyNow(g); } catch (Exception e) { Debug.LogException(e); } }
            all.Clear(); live.Clear(); pendingStart.Clear(); frameList.Clear(); pendingDestroy.Clear(); timedDestroy.Clear(); methodCache.Clear();
            build = null;
        }

        // ---- messages found by name ----
        static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();
        internal static MethodInfo FindMethod(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            lock (methodCache)
            {
                if (methodCache.TryGetValue(key, out var m)) return m;
                for (var t = type; t != null && t != typeof(Object) && m == null; t = t.BaseType)
                    m = t.GetMethods(Decl).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argc && !x.IsGenericMethodDefinition);
                return methodCache[key] = m;
            }
        }
        internal static bool Has(Component c, string name) => FindMethod(c.GetType(), name, 0) != null;

        /// Calls a message method; an exception is logged and swallowed, as Unity does.
        internal static bool Call(Object target, string name, params object[] args)
        {
            var m = FindMethod(target.GetType(), name, args.Length);
            if (m == null) return false;
            try
            {
                var r = m.Invoke(target, args.Length == 0 ? null : args);
                if (r is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, target); }
            catch (Exception e) { Debug.LogException(e, target); }
            return true;
        }
        internal static bool Send(Component c, string name, object value, bool any)
        {
            if (value != null && FindMethod(c.GetType(), name, 1) != null) return Call(c, name, value);
            return Call(c, name);
        }
        /// Sends a message to the awake components of one live object.
        internal static void SendAll(GameObject g, string name)
        {
            if (!IsLive(g)) return;
            foreach (var c in g.comps.ToArray()) if (c.awoken && !c.destroyed && !(c is Transform)) Call(c, name);
        }
        internal static void Broadcast(GameObject g, string name) { foreach (var x in g.Tree(false)) SendAll(x, name); }
        internal static void DimensionsChanged(RectTransform rt)
        {
            if (rt.go == null || !IsLive(rt.go)) return;
            SendAll(rt.go, "OnRectTransformDimensionsChange");
            foreach (var ch in rt.children.ToArray()) SendAll(ch.go, "OnRectTransformDimensionsChange");
        }

        // ---- activation ----
        static void AddLive(Component c)
        {
            int i = live.Count;
            while (i > 0 && live[i - 1].order > c.order) i--;
            live.Insert(i, c);
        }
        internal static void RefreshComponent(Component c)
        {
            if (c.destroyed || c.pendingBuild || c is Transform || c.go == null) return;
            bool liveGo = IsLive(c.go);
            if (liveGo && !c.awoken)
            {
                c.awoken = true;
                AddLive(c);
                Call(c, "Awake");
                if (c.destroyed) return;
                liveGo = IsLive(c.go);
            }
            bool want = liveGo && c.awoken && c.LifeEnabled;
            if (want && !c.enableCalled) { c.enableCalled = true; c.enableSerial = ++enableCount; if (!c.started) pendingStart.Add(c); Call(c, "OnEnable"); }
            else if (!want && c.enableCalled) { c.enableCalled = false; Call(c, "OnDisable"); }
            if (!liveGo && c is MonoBehaviour mb) Coroutines.StopAll(mb);
        }
        static int enableCount;
        /// The active component of that type whose OnEnable ran last.
        internal static Component LastEnabled(Type t) => FindLive(t, false).OfType<Component>().OrderBy(c => c.enableSerial).LastOrDefault();
        internal static void RefreshTree(GameObject g)
        {
            foreach (var x in g.Tree(true))
                foreach (var c in x.comps.ToArray()) RefreshComponent(c);
        }

        // ---- builds: AddComponent (with its fill) / Instantiate (a copy, as Unity makes it), then Awake/OnEnable for all ----
        sealed class Build
        {
            public readonly List<Component> created = new List<Component>();
            public readonly Dictionary<Type, Object> made = new Dictionary<Type, Object>();
            public readonly List<Action> late = new List<Action>();
            public void Made(Object o) { if (!made.ContainsKey(o.GetType())) made[o.GetType()] = o; }
        }
        static Build build;
        internal static bool BeginBuild() { if (build != null) return false; build = new Build(); return true; }
        internal static void EndBuild()
        {
            var b = build;
            for (int i = 0; i < b.late.Count; i++) b.late[i]();
            build = null;
            foreach (var c in b.created) c.pendingBuild = false;
            foreach (var c in b.created) RefreshComponent(c);
        }

        /// <summary>
        /// Only the DefaultExecutionOrder attribute counts here, so an execution order set in
        /// Unity's project settings has no effect.
        /// </summary>
        static int ExecOrder(Type t) => t.GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0;

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (go == null || go.destroyed) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.ContainsGenericParameters)
            { Debug.LogError("AddComponent asking for invalid type " + type); return null; }
            if (typeof(Transform).IsAssignableFrom(type)) return go.tr;
            if (type.IsDefined(typeof(DisallowMultipleComponent), true) && go.GetComponent(type) != null)
            { Debug.LogWarning("Can't add component '" + type.Name + "' because it already has one"); return null; }
            bool outer = BeginBuild();
            try
            {
                foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                    foreach (var t in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                        if (t != null && go.GetComponent(t) == null) AddComponent(go, t);
                Component c;
                try { c = (Component)Activator.CreateInstance(type, true); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
                c.go = go; c.pendingBuild = true; c.order = ExecOrder(type);
                go.comps.Add(c);
                build.created.Add(c);
                build.Made(c);
                Assets.AddParts(c);
                // Unlike Unity, which leaves a new component's unassigned object references null,
                // Fill gives each empty serialized object reference a value chosen by MakeFor, and
                // it does this only when the component is built by AddComponent, not when it is
                // copied by Instantiate.
                Fill(c, go, 0);
                return c;
            }
            finally { if (outer) EndBuild(); }
        }

        // ---- serialized fields ----
        static readonly Dictionary<Type, FieldInfo[]> serFields = new Dictionary<Type, FieldInfo[]>();
        static readonly HashSet<Type> coreBases = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform), typeof(GameObject) };

        internal static FieldInfo[] SerializedFields(Type type)
        {
            lock (serFields)
            {
                if (serFields.TryGetValue(type, out var r)) return r;
                var l = new List<FieldInfo>();
                for (var t = type; t != null && t != typeof(object) && !coreBases.Contains(t); t = t.BaseType)
                    foreach (var f in t.GetFields(Decl))
                        if (!f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                            && !typeof(Delegate).IsAssignableFrom(f.FieldType) && !f.FieldType.IsPointer)
                            l.Add(f);
                return serFields[type] = l.ToArray();
            }
        }
        static bool IsPlainSerializable(Type t) =>
            t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
            && !(t.Namespace ?? "").StartsWith("System") && !typeof(Delegate).IsAssignableFrom(t) && !t.ContainsGenericParameters;
        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        static void Fill(object target, GameObject host, int depth)
        {
            foreach (var f in SerializedFields(target.GetType()))
            {
                var ft = f.FieldType;
                object v;
                try { v = f.GetValue(target); } catch { continue; }
                try
                {
                    if (typeof(Object).IsAssignableFrom(ft))
                    {
                        if (!ReferenceEquals(v, null) || coreBases.Contains(ft) && ft != typeof(GameObject) && ft != typeof(Transform) && ft != typeof(RectTransform)
                            || ft.ContainsGenericParameters) continue;
                        if (ft.IsAbstract)
                        {
                            // An abstract field takes, once the build is whole, the component on the child named after it.
                            if (host != null) build.late.Add(() =>
                            {
                                if (Object.IsNull(f.GetValue(target) as Object) && host.tr.children.FirstOrDefault(c => c.go.name == f.Name)?.go.GetComponent(ft) != null)
                                    f.SetValue(target, MakeFor(ft, f.Name, host, target));
                            });
                            continue;
                        }
                        var made = MakeFor(ft, f.Name, host, target);
                        if (!ReferenceEquals(made, null)) f.SetValue(target, made);
                    }
                    else if (ft == typeof(string)) { if (v == null) f.SetValue(target, ""); }
                    else if (ft.IsArray || IsList(ft))
                    {
                        if (v == null) f.SetValue(target, ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0) : Activator.CreateInstance(ft));
                        // An empty list of components takes, once the build is whole, those of the children of the child
                        // named after the field.
                        var et = ft.IsArray ? ft.GetElementType() : ft.GetGenericArguments()[0];
                        // A plain element is made for each child, filled from it; its enum field takes the child's name.
                        bool plain = depth < 6 && IsPlainSerializable(et);
                        // Unity leaves such a list empty. Here, for example, a List<Slot> field
                        // named slots, on an object with a child named slots whose children are a,
                        // b and c, gets the Slot of each of those children that has one, in child
                        // order.
                        if ((v == null || ((IList)v).Count == 0) && host != null && (typeof(Component).IsAssignableFrom(et) || plain))
                            build.late.Add(() =>
                            {
                                var holder = host.tr.children.FirstOrDefault(t => t.go.name == f.Name);
                                if (holder == null) return;
                                var items = holder.children.Select(t => plain ? Element(et, t.go, depth) : t.go.GetComponent(et)).Where(c => c != null).ToList();
                                var list = (IList)Activator.CreateInstance(ft.IsArray ? typeof(List<>).MakeGenericType(et) : ft);
                                foreach (var x in items) list.Add(x);
                                if (!ft.IsArray) f.SetValue(target, list);
                                else { var a = Array.CreateInstance(et, list.Count); list.CopyTo(a, 0); f.SetValue(target, a); }
                            });
                    }
                    else if (depth < 6 && IsPlainSerializable(ft))
                    {
                        if (v == null && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                        { v = Activator.CreateInstance(ft, true); f.SetValue(target, v); }
                        if (v != null) Fill(v, host, depth + 1);
                    }
                }
                catch (Exception e) { Debug.LogWarning("Stand-in fill of " + target.GetType().Name + "." + f.Name + " failed: " + e.Message); }
            }
        }

        static object Element(Type et, GameObject from, int depth)
        {
            var e = Activator.CreateInstance(et, true);
            foreach (var ef in SerializedFields(et))
                if (ef.FieldType.IsEnum && Enum.TryParse(ef.FieldType, from.name, out var ev)) ef.SetValue(e, ev);
            Fill(e, from, depth + 1);
            return e;
        }

        static readonly Stack<Build> holders = new Stack<Build>();
        /// A field takes the component of its kind on the child named after it, when there is one; else a field of one
        /// of the app's own classes takes that class's component from the same build; a field of a
        /// UnityEngine type gets an object of its own: a child named after the field (the prefab file's, when it has one).
        /// A field named "...prefab..." refers to an asset of its own (never in the scene); one named "...template..."
        /// to an inactive child, as Unity's templates are.
        static Object MakeFor(Type ft, string fieldName, GameObject host, object owner)
        {
            // Unity has no such naming rule. For example, a GameObject field named enemyPrefab
            // takes its child named enemyPrefab, detached and marked as an asset so it is never
            // live in the scene, or a new object of that name when there is none.
            bool prefab = fieldName.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
            var named = typeof(Component).IsAssignableFrom(ft) ? host?.tr.children.FirstOrDefault(t => t.go.name == fieldName)?.go.GetComponent(ft) : null;
            if (!prefab && named != null) return named;
            // ... unless another field of the same component holds it already: two fields are two objects.
            if (!prefab && ft.Assembly != typeof(Object).Assembly && build.made.TryGetValue(ft, out var o)
                && !SerializedFields(owner.GetType()).Any(f => f.Name != fieldName && ReferenceEquals(f.GetValue(owner), o))) return o;
            // A prefab asset cannot refer to the scene objects that hold it: such a field stays empty.
            if (!prefab && ft.Assembly != typeof(Object).Assembly && holders.Any(b => b != null && b.made.ContainsKey(ft))) return null;
            if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))
            {
                if (host == null) return null;
                var g = host.tr.children.FirstOrDefault(t => t.go.name == fieldName)?.go;
                if (prefab)
                {
                    if (g != null) g.tr.SetParent(null, false);
                    g ??= new GameObject(fieldName);
                    g.isAsset = true;
                    var outer = build;
                    holders.Push(outer);
                    build = null;
                    try { return ft == typeof(GameObject) ? g : typeof(Transform).IsAssignableFrom(ft) ? g.tr : g.GetComponent(ft) ?? AddComponent(g, ft); }
                    finally { build = outer; holders.Pop(); }
                }
                if (g == null)
                {
                    // A field whose name contains template in any case, such as itemTemplate, gets
                    // a new child that starts inactive, and any other name gets an active child,
                    // while Unity creates no child at all.
                    g = new GameObject(fieldName) { activeFlag = fieldName.IndexOf("template", StringComparison.OrdinalIgnoreCase) < 0 };
                    g.tr.SetParent(host.tr, false);
                }
                if (ft == typeof(GameObject)) return g;
                if (typeof(Transform).IsAssignableFrom(ft)) return g.tr;
                return g.GetComponent(ft) ?? AddComponent(g, ft);
            }
            // Any other UnityEngine.Object field type takes what Assets.Blank gives, renamed after
            // the field when it is not null, while Unity leaves the field null.
            var a = Assets.Blank(ft);
            if (a != null) a.name = fieldName;
            return a;
        }

        // ---- Instantiate ----
        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion rot)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.go;
            if (srcGo == null)
            {
                var a = original.CloneAsset();
                a.Renew();
                a.name = original.name + "(Clone)";
                return a;
            }
            bool outer = BeginBuild();
            try
            {
                var map = new Dictionary<Object, Object>();
                var pairs = new List<(Component, Component)>();
                var root = CloneTree(srcGo, null, map, pairs);
                root.name = srcGo.name + "(Clone)";
                if (parent != null)
                {
                    if (worldStays && !pos.HasValue) { var p = srcGo.tr.position; var r = srcGo.tr.rotation; root.tr.position = p; root.tr.rotation = r; }
                    root.tr.SetParent(parent, worldStays);
                }
                if (pos.HasValue) { root.tr.position = pos.Value; root.tr.rotation = rot; }
                foreach (var (s, d) in pairs) CopyFields(s, d, map, 0);
                // A copy keeps its original's references, an empty one too, as Unity's copies do: no fill.
                return map[original];
            }
            finally { if (outer) EndBuild(); }
        }

        static GameObject CloneTree(GameObject src, GameObject parentClone, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var g = new GameObject(src.name) { activeFlag = src.activeFlag, tag = src.tag, layer = src.layer };
            map[src] = g; map[src.tr] = g.tr;
            g.tr.CopyFrom(src.tr);
            if (parentClone != null) { g.tr.parentTr = parentClone.tr; parentClone.tr.children.Add(g.tr); }
            foreach (var sc in src.comps)
            {
                if (sc is Transform || sc.destroyed) continue;
                var c = (Component)Activator.CreateInstance(sc.GetType(), true);
                c.go = g; c.pendingBuild = true; c.order = sc.order;
                if (sc is Behaviour sb) ((Behaviour)c).enabledFlag = sb.enabledFlag;
                g.comps.Add(c);
                map[sc] = c;
                pairs.Add((sc, c));
                build.created.Add(c);
                build.Made(c);
            }
            foreach (var ch in src.tr.children.ToArray()) if (!ch.destroyed) CloneTree(ch.go, g, map, pairs);
            return g;
        }

        static readonly Dictionary<Type, FieldInfo[]> copyFields = new Dictionary<Type, FieldInfo[]>();
        /// Serialized fields, plus the plain value state of the stand-in components of this assembly.
        static FieldInfo[] CopyableFields(Type type)
        {
            lock (copyFields)
            {
                if (copyFields.TryGetValue(type, out var r)) return r;
                var l = new List<FieldInfo>(SerializedFields(type));
                for (var t = type; t != null && !coreBases.Contains(t) && t != typeof(object); t = t.BaseType)
                    if (t.Assembly == typeof(Object).Assembly)
                        foreach (var f in t.GetFields(Decl))
                            if (!l.Contains(f) && !f.IsInitOnly && !f.IsLiteral && (f.FieldType.IsValueType || f.FieldType == typeof(string)))
                                l.Add(f);
                return copyFields[type] = l.ToArray();
            }
        }
        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in depth == 0 ? CopyableFields(src.GetType()) : SerializedFields(src.GetType()))
            {
                try { f.SetValue(dst, CloneValue(f.GetValue(src), map, depth)); }
                catch (Exception e) { Debug.LogWarning("Stand-in copy of " + src.GetType().Name + "." + f.Name + " failed: " + e.Message); }
            }
        }
        static object CloneValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Array a when a.Rank == 1:
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(CloneValue(a.GetValue(i), map, depth), i);
                    return na;
            }
            var t = v.GetType();
            if (t.IsValueType) return v;
            if (IsList(t))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v) nl.Add(CloneValue(x, map, depth));
                return nl;
            }
            if (depth < 6 && IsPlainSerializable(t) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                var n = Activator.CreateInstance(t, true);
                CopyFields(v, n, map, depth + 1);
                return n;
            }
            return v;
        }

        // ---- finding ----
        internal static IEnumerable<Object> FindLive(Type type, bool includeInactive)
        {
            var r = new List<Object>();
            foreach (var g in all.ToArray())
            {
                if (g.destroyed || IsAssetGo(g) || !includeInactive && !g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) r.Add(g);
                foreach (var c in g.comps) if (type.IsInstanceOfType(c) && !c.destroyed) r.Add(c);
            }
            return r;
        }
        internal static IEnumerable<Object> FindAll(Type type)
        {
            var r = new List<Object>();
            foreach (var g in all.ToArray())
            {
                if (g.destroyed) continue;
                if (type.IsInstanceOfType(g)) r.Add(g);
                foreach (var c in g.comps) if (type.IsInstanceOfType(c) && !c.destroyed) r.Add(c);
            }
            r.AddRange(Assets.Loaded().Where(type.IsInstanceOfType));
            return r;
        }

        // ---- destroying ----
        internal static void ScheduleDestroy(Object o, float t)
        {
            if (t > 0) timedDestroy.Add((o, Time.time + t));
            else if (!pendingDestroy.Contains(o)) pendingDestroy.Add(o);
        }
        internal static void ProcessDestroys()
        {
            for (int i = timedDestroy.Count - 1; i >= 0; i--)
                if (timedDestroy[i].t <= Time.time) { pendingDestroy.Add(timedDestroy[i].o); timedDestroy.RemoveAt(i); }
            for (int guard = 0; pendingDestroy.Count > 0 && guard < 100; guard++)
            {
                var batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (var o in batch) DestroyNow(o);
            }
        }
        static void Off(Component c)
        {
            if (c.enableCalled) { c.enableCalled = false; Call(c, "OnDisable"); }
            if (c is MonoBehaviour mb) { Coroutines.StopAll(mb); Invoker.Cancel(mb, null); }
        }
        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            switch (o)
            {
                case GameObject g:
                    var tree = g.Tree(true);
                    foreach (var x in tree) foreach (var c in x.comps.ToArray()) if (!(c is Transform)) Off(c);
                    foreach (var x in tree) foreach (var c in x.comps.ToArray()) if (c.awoken && !c.destroyed) Call(c, "OnDestroy");
                    foreach (var x in tree)
                    {
                        x.destroyed = true;
                        foreach (var c in x.comps) c.destroyed = true;
                    }
                    all.RemoveAll(x => x.destroyed);
                    g.tr.parentTr?.children.RemoveAll(t => ReferenceEquals(t, g.tr));
                    if (g.tr.parentTr != null) SendAll(g.tr.parentTr.go, "OnTransformChildrenChanged");
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not allowed.");
                    break;
                case Component c:
                    Off(c);
                    if (c.awoken) Call(c, "OnDestroy");
                    c.destroyed = true;
                    c.go?.comps.RemoveAll(x => ReferenceEquals(x, c));
                    break;
                case ScriptableObject so:
                    Call(so, "OnDisable"); Call(so, "OnDestroy");
                    so.destroyed = true;
                    break;
                default:
                    o.destroyed = true;
                    break;
            }
        }

        // ---- per-frame phases ----
        internal static List<Component> LiveSnapshot()
        {
            live.RemoveAll(c => c.destroyed);
            return live.ToList();
        }
        static readonly List<Component> pendingStart = new List<Component>();
        static List<Component> frameList = new List<Component>();
        internal static void StartPhase()
        {
            for (int pass = 0; pass < 20 && pendingStart.Count > 0; pass++)
            {
                var batch = pendingStart.OrderBy(c => c.order).ToList();
                pendingStart.Clear();
                foreach (var c in batch)
                    if (!c.started && c.enableCalled && !c.destroyed) { c.started = true; Call(c, "Start"); }
            }
            frameList = LiveSnapshot();
        }
        internal enum Per { Fixed, Update, Late }
        static readonly string[] perNames = { "FixedUpdate", "Update", "LateUpdate" };
        static Action Bind(Component c, string name)
        {
            var m = FindMethod(c.GetType(), name, 0);
            if (m == null) return null;
            if (m.ReturnType == typeof(void))
                try { return (Action)Delegate.CreateDelegate(typeof(Action), c, m); } catch (ArgumentException) { }
            return () => Call(c, name);
        }
        /// <summary>
        /// Each phase runs exactly once per frame, FixedUpdate included, because Time.Advance sets
        /// fixedDeltaTime to the frame step; Unity instead runs FixedUpdate zero or more times per
        /// frame as fixed time catches up.
        /// </summary>
        internal static void Phase(Per which)
        {
            foreach (var c in frameList)
            {
                if (!c.started || !c.enableCalled || c.destroyed) continue;
                if (c.perFrame == null) { c.perFrame = new Action[3]; for (int i = 0; i < 3; i++) c.perFrame[i] = Bind(c, perNames[i]); }
                var f = c.perFrame[(int)which];
                if (f == null) continue;
                try { f(); }
                catch (Exception e) { Debug.LogException(e, c); }
            }
        }
        internal static void ApplicationMessage(string method, params object[] args)
        {
            foreach (var c in LiveSnapshot()) if (!c.destroyed && c.go.activeInHierarchy) Call(c, method, args);
        }
    }

    public class UnityException : Exception { public UnityException() { } public UnityException(string m) : base(m) { } }
    public class MissingReferenceException : Exception { public MissingReferenceException(string m) : base(m) { } }
    public class MissingComponentException : Exception { public MissingComponentException(string m) : base(m) { } }
}
