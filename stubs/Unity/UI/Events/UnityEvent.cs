// Stand-in for Unity's UnityEngine.Events (UnityAction delegates, UnityEvent and its generic forms):
// runtime listeners kept in order, invoked on a snapshot so listeners may add or remove during Invoke, after the
// persistent calls a prefab wires (a target's public method by name, with the event's arguments, none, or a fixed one).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        private readonly List<Delegate> _listeners = new List<Delegate>();
        [SerializeField] private List<Object> _targets = new List<Object>();
        [SerializeField] private List<string> _methods = new List<string>();
        [SerializeField] private List<object> _arguments = new List<object>();

        internal void AddPersistent(Object target, string method, object argument)
        {
            _targets.Add(target); _methods.Add(method); _arguments.Add(argument);
        }

        protected void InvokePersistent(params object[] args)
        {
            for (int i = 0; i < _targets.Count; i++)
            {
                if (Object.IsNull(_targets[i])) continue;
                var call = _arguments[i] != null ? new object[] { _arguments[i] } : args;
                // Here a persistent call is found by method name and argument count, falling back
                // to a method with no parameters, and a string argument is converted to the
                // parameter's type; Unity resolves it from the call's stored argument type and
                // mode instead.
                var ms = _targets[i].GetType().GetMethods().Where(m => m.Name == _methods[i]).ToList();
                var m = ms.FirstOrDefault(x => x.GetParameters().Length == call.Length) ?? ms.FirstOrDefault(x => x.GetParameters().Length == 0);
                if (m == null) { Debug.LogError("No persistent method " + _methods[i] + " on " + _targets[i].GetType().Name); continue; }
                var ps = m.GetParameters();
                try
                {
                    m.Invoke(_targets[i], ps.Length == 0 ? null : call.Select((a, j) => a is string t && ps[j].ParameterType != typeof(string)
                        ? (ps[j].ParameterType.IsEnum ? Enum.Parse(ps[j].ParameterType, t) : Convert.ChangeType(t, ps[j].ParameterType, System.Globalization.CultureInfo.InvariantCulture)) : a).ToArray());
                }
                catch (System.Reflection.TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
        }

        protected void Add(Delegate d) { if (d != null) _listeners.Add(d); }

        // Removes every registration equal to d (same method and target), as Unity does.
        protected void Remove(Delegate d) { _listeners.RemoveAll(x => x.Equals(d)); }

        protected Delegate[] Snapshot() { return _listeners.ToArray(); }

        public void RemoveAllListeners() { _listeners.Clear(); }

        public override string ToString() { return GetType().FullName + " (" + _listeners.Count + " listeners)"; }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }
        public void Invoke() { InvokePersistent(); foreach (var d in Snapshot()) ((UnityAction)d)(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }
        public void Invoke(T0 arg0) { InvokePersistent(arg0); foreach (var d in Snapshot()) ((UnityAction<T0>)d)(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { Remove(call); }
        public void Invoke(T0 arg0, T1 arg1) { InvokePersistent(arg0, arg1); foreach (var d in Snapshot()) ((UnityAction<T0, T1>)d)(arg0, arg1); }
    }
}
