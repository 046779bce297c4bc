// Stand-in for the debug-console store asset's console service: keeps the last entries of Unity's log
// (Debug.Log & co.) in a CircularBuffer and registers itself as the IConsoleService.
using System;
using System.Collections.Generic;
using SRF.Service;
using UnityEngine;

namespace SRDebugger.Services.Implementation
{
    [Service(typeof(IConsoleService))]
    public class StandardConsoleService : IConsoleService, IDisposable
    {
        public const int DefaultCapacity = 2000;

        readonly object sync = new object();
        readonly CircularBuffer<ConsoleEntry> entries;

        public StandardConsoleService() : this(DefaultCapacity) { }

        public StandardConsoleService(int capacity)
        {
            entries = new CircularBuffer<ConsoleEntry>(capacity);
            Application.logMessageReceivedThreaded += OnLogMessage;
            SRServiceManager.RegisterService<IConsoleService>(this);
        }

        /// <summary>Raised (on the thread that logged) after an entry is added or the console is cleared.</summary>
        public event ConsoleUpdatedEventHandler Updated;

        public int ErrorCount { get; private set; }
        public int WarningCount { get; private set; }
        public int InfoCount { get; private set; }

        /// <summary>A snapshot of the kept entries, oldest first.</summary>
        public IReadOnlyList<ConsoleEntry> Entries
        {
            get { lock (sync) return new List<ConsoleEntry>(entries); }
        }

        public void Clear()
        {
            lock (sync)
            {
                entries.Clear();
                ErrorCount = WarningCount = InfoCount = 0;
            }
            Updated?.Invoke(this);
        }

        public void Dispose()
        {
            Application.logMessageReceivedThreaded -= OnLogMessage;
            SRServiceManager.UnRegisterService<IConsoleService>(this);
        }

        void OnLogMessage(string message, string stackTrace, LogType type)
        {
            lock (sync)
            {
                if (entries.IsFull) Count(entries.Front().LogType, -1);
                entries.PushBack(new ConsoleEntry(type, message, stackTrace));
                Count(type, 1);
            }
            Updated?.Invoke(this);
        }

        void Count(LogType type, int delta)
        {
            switch (type)
            {
                case LogType.Warning: WarningCount += delta; break;
                case LogType.Log: InfoCount += delta; break;
                default: ErrorCount += delta; break;
            }
        }
    }
}
