// Stand-in for the debug-console store asset's console entry: one line of Unity's log.
using System;
using UnityEngine;

namespace SRDebugger.Services
{
    public class ConsoleEntry
    {
        public readonly LogType LogType;
        public readonly string Message;
        public readonly string StackTrace;
        public readonly DateTime Time;

        public ConsoleEntry(LogType logType, string message, string stackTrace)
        {
            LogType = logType; Message = message; StackTrace = stackTrace; Time = DateTime.Now;
        }
    }
}
