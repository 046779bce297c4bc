// Stand-in for Unity's Debug log: keeps each entry (HeadlessPlayer.LogEntries) and prints it to the console.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        const int Keep = 20000;
        static readonly List<(LogType type, string message)> entries = new List<(LogType, string)>();

        /// <summary>
        /// Fixed at true here, while Unity's isDebugBuild is false in a release player.
        /// </summary>
        public static bool isDebugBuild => true;
        public static bool developerConsoleVisible { get; set; }

        internal static (LogType type, string message)[] Snapshot() { lock (entries) return entries.ToArray(); }
        internal static void Reset() { lock (entries) entries.Clear(); }

        internal static void Write(LogType type, string message, string stack = "")
        {
            message ??= "Null";
            lock (entries)
            {
                entries.Add((type, message));
                if (entries.Count > Keep) entries.RemoveRange(0, entries.Count - Keep);
            }
            if (!HeadlessPlayer.Quiet)
            {
                var prefix = type == LogType.Log || type == LogType.Exception ? "" : type + ": ";
                lock (Console.Out) Console.Out.WriteLine(prefix + message + (string.IsNullOrEmpty(stack) ? "" : "\n" + stack));
            }
            Application.RaiseLog(message, stack ?? "", type);
        }
        static string Str(object o) => o == null ? "Null" : o.ToString();
        static string Fmt(string f, object[] a) { try { return string.Format(f, a); } catch (FormatException) { return f; } }

        public static void Log(object message) => Write(LogType.Log, Str(message));
        /// <summary>
        /// Every overload here ignores its context object, while Unity uses it to select that
        /// object when the console entry is clicked.
        /// </summary>
        public static void Log(object message, Object context) => Write(LogType.Log, Str(message));
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, Fmt(format, args));
        public static void LogFormat(Object context, string format, params object[] args) => Write(LogType.Log, Fmt(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, Str(message));
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, Str(message));
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, Fmt(format, args));
        public static void LogWarningFormat(Object context, string format, params object[] args) => Write(LogType.Warning, Fmt(format, args));
        public static void LogError(object message) => Write(LogType.Error, Str(message));
        public static void LogError(object message, Object context) => Write(LogType.Error, Str(message));
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, Fmt(format, args));
        public static void LogErrorFormat(Object context, string format, params object[] args) => Write(LogType.Error, Fmt(format, args));
        public static void LogException(Exception exception) => LogException(exception, null);
        public static void LogException(Exception exception, Object context)
        {
            if (exception == null) { Write(LogType.Exception, "Null exception"); return; }
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
        }
        public static void LogAssertion(object message) => Write(LogType.Assert, Str(message));
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, Str(message)); }
        public static void Assert(bool condition, string message) { if (!condition) Write(LogType.Assert, message); }
        public static void Assert(bool condition, object message, Object context) { if (!condition) Write(LogType.Assert, Str(message)); }
        public static void AssertFormat(bool condition, string format, params object[] args) { if (!condition) Write(LogType.Assert, Fmt(format, args)); }
        /// <summary>
        /// DrawLine and DrawRay have empty bodies and draw nothing here, while Unity draws the line
        /// in the editor's Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f, bool depthTest = true) { }
        /// <summary>
        /// Empty here, while in Unity it pauses the editor.
        /// </summary>
        public static void Break() { }
    }
}

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception { public AssertionException(string message, string userMessage) : base(message + (userMessage == null ? "" : " " + userMessage)) { } }

    /// Stand-in for Unity's UnityEngine.Assertions.Assert: a failed check throws AssertionException.
    public static class Assert
    {
        static void Fail(string m, string user) => throw new AssertionException(m, user);
        public static void IsTrue(bool condition, string message = null) { if (!condition) Fail("Value was False", message); }
        public static void IsFalse(bool condition, string message = null) { if (condition) Fail("Value was True", message); }
        public static void IsNull<T>(T value, string message = null) where T : class { if (!(value is UnityEngine.Object o ? o == null : value == null)) Fail("Value was not Null", message); }
        public static void IsNotNull<T>(T value, string message = null) where T : class { if (value is UnityEngine.Object o ? o == null : value == null) Fail("Value was Null", message); }
        public static void AreEqual<T>(T expected, T actual, string message = null) { if (!Equals(expected, actual)) Fail($"Values are not equal. Expected: {expected} == {actual}", message); }
        public static void AreNotEqual<T>(T expected, T actual, string message = null) { if (Equals(expected, actual)) Fail($"Values are equal. Expected: {expected} != {actual}", message); }
    }
}
