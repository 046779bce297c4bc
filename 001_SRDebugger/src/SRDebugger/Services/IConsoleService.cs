namespace SRDebugger.Services
{
    /// <summary>
    /// The handler receives the console that changed, so one handler can serve several consoles.
    /// </summary>
    public delegate void ConsoleUpdatedEventHandler(IConsoleService console);
}
