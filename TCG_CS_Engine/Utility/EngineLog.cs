/*
 * Passes each message and its level to the subscribed handlers. When nothing is subscribed, only
 * errors are written to standard error. Kill detaches every handler.
 */
using System;

/// <summary>The engine's log: listeners get each message with its level; Kill drops them all.</summary>
public static class EngineLog
{
    public enum LogLevel { Info, Warning, Error }

    public static event Action<string, LogLevel> onLogAdded;

    public static void Info(string message) => Add(message, LogLevel.Info);
    public static void Warning(string message) => Add(message, LogLevel.Warning);
    public static void Error(string message) => Add(message, LogLevel.Error);

    public static void Add(string message, LogLevel level)
    {
        // Reading the event once makes the null check and the call use the same delegate.
        var handlers = onLogAdded;
        if (handlers != null) handlers(message, level);
        else if (level == LogLevel.Error) Console.Error.WriteLine("[Engine] " + message);
    }

    public static void Kill() { onLogAdded = null; }
}
