// Stand-in for Unity's coroutines, yield instructions, AsyncOperation and MonoBehaviour.Invoke, run by HeadlessPlayer.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float until = -1;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (until < 0) until = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < until) return true;
                until = -1; return false;
            }
        }
        public override void Reset() => until = -1;
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;           // what the top routine yielded
        internal float waitUntil;       // for WaitForSeconds (scaled time)
        internal int waitFrame;         // frame in which the wait was set
        internal bool waitSetAtEnd;     // set during the end-of-frame phase
        internal bool done;
        internal Coroutine() { }
    }

    /// Loads, web requests and other long operations; coroutines yielding one resume when it is done.
    public class AsyncOperation : YieldInstruction
    {
        volatile bool doneFlag;
        Action<AsyncOperation> completedHandlers;
        public virtual bool isDone => doneFlag;
        /// <summary>
        /// Progress jumps from 0 to 1 here, while Unity reports intermediate values during a load.
        /// </summary>
        public virtual float progress => doneFlag ? 1f : 0f;
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        public event Action<AsyncOperation> completed
        {
            add { if (isDone && HeadlessPlayer.OnMainThread) Safe(value); else lock (this) completedHandlers += value; }
            remove { lock (this) completedHandlers -= value; }
        }
        /// Marks the operation done; completed is raised on the frame loop's thread (at the next frame when called elsewhere).
        protected void SetDone()
        {
            if (doneFlag) return;
            doneFlag = true;
            HeadlessPlayer.RunOnMainThread(RaiseCompleted);
        }
        internal void MarkDone() => SetDone();
        void RaiseCompleted()
        {
            Action<AsyncOperation> h;
            lock (this) { h = completedHandlers; completedHandlers = null; }
            if (h != null) foreach (Action<AsyncOperation> d in h.GetInvocationList()) Safe(d);
        }
        void Safe(Action<AsyncOperation> d) { try { d(this); } catch (Exception e) { Debug.LogException(e); } }
    }

    internal static class Coroutines
    {
        internal enum Stage { Fixed, Normal, EndOfFrame }
        static readonly List<Coroutine> running = new List<Coroutine>();
        static Stage current = Stage.Normal;

        internal static void Reset() { running.Clear(); }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (owner.destroyed || !Life.IsLive(owner.go))
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, root = routine };
            c.stack.Push(routine);
            running.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                if (c.owner.destroyed) { Finish(c); return; }
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, c.owner); Finish(c); return; }
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { Finish(c); return; }
                    continue;       // the outer routine goes on at once
                }
                var y = top.Current;
                if (y is IEnumerator inner && !(y is Coroutine)) { c.stack.Push(inner); continue; }
                c.wait = y;
                c.waitFrame = Time.frameCount;
                c.waitSetAtEnd = current == Stage.EndOfFrame && HeadlessPlayer.InEndOfFrame;
                if (y is WaitForSeconds w) c.waitUntil = Time.time + w.seconds;
                return;
            }
        }
        static void Finish(Coroutine c) { c.done = true; running.Remove(c); }

        static bool Ready(Coroutine c, Stage stage)
        {
            switch (c.wait)
            {
                case WaitForEndOfFrame _: return stage == Stage.EndOfFrame && !(c.waitSetAtEnd && c.waitFrame == Time.frameCount);
                case WaitForFixedUpdate _: return stage == Stage.Fixed && c.waitFrame < Time.frameCount;
                case WaitForSeconds _: return stage == Stage.Normal && c.waitFrame < Time.frameCount && Time.time >= c.waitUntil;
                case Coroutine other: return stage == Stage.Normal && other.done;
                case AsyncOperation op: return stage == Stage.Normal && op.isDone;
                default: return stage == Stage.Normal && c.waitFrame < Time.frameCount;
            }
        }

        internal static void Run(Stage stage)
        {
            current = stage;
            try
            {
                foreach (var c in running.ToArray())
                {
                    if (c.done) continue;
                    if (c.owner.destroyed || !c.owner.go.activeInHierarchy) { Finish(c); continue; }
                    if (Ready(c, stage)) Step(c);
                }
            }
            finally { current = Stage.Normal; }
        }

        internal static void Stop(MonoBehaviour owner, Coroutine c) { if (c != null && c.owner == owner) Finish(c); }
        internal static void Stop(MonoBehaviour owner, IEnumerator e)
        {
            foreach (var c in running.ToArray()) if (c.owner == owner && c.root == e) Finish(c);
        }
        internal static void Stop(MonoBehaviour owner, string name)
        {
            foreach (var c in running.ToArray()) if (c.owner == owner && c.methodName == name) Finish(c);
        }
        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var c in running.ToArray()) if (c.owner == owner) Finish(c);
        }
    }

    internal static class Invoker
    {
        sealed class Entry { public MonoBehaviour target; public string method; public float at, repeat; }
        static readonly List<Entry> entries = new List<Entry>();
        internal static void Reset() => entries.Clear();
        internal static void Add(MonoBehaviour t, string method, float delay, float repeat)
        {
            if (Life.FindMethod(t.GetType(), method, 0) == null) { Debug.LogError("Trying to Invoke method: " + t.GetType().Name + "." + method + " couldn't be called."); return; }
            entries.Add(new Entry { target = t, method = method, at = Time.time + Math.Max(0, delay), repeat = repeat });
        }
        internal static void Cancel(MonoBehaviour t, string method) => entries.RemoveAll(e => e.target == (object)t && (method == null || e.method == method));
        internal static bool Has(MonoBehaviour t, string method) => entries.Exists(e => e.target == (object)t && (method == null || e.method == method));
        internal static void Run()
        {
            foreach (var e in entries.ToArray())
            {
                if (!entries.Contains(e) || e.at > Time.time) continue;
                if (e.target.destroyed) { entries.Remove(e); continue; }
                if (e.repeat > 0) e.at += e.repeat; else entries.Remove(e);
                Life.Call(e.target, e.method);
            }
        }
    }
}
