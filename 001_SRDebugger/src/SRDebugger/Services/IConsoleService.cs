using System.Collections.Generic;

namespace SRDebugger.Services
{
    /// <summary>
    /// The debug console's log: its entries, oldest first, and an event raised when they change.
    /// </summary>
    public interface IConsoleService
    {
        IReadOnlyList<ConsoleEntry> Entries { get; }
        event ConsoleUpdatedEventHandler Updated;
    }

    /// <summary>
    /// The handler receives the console that changed, so one handler can serve several consoles.
    /// </summary>
    public delegate void ConsoleUpdatedEventHandler(IConsoleService console);
}
