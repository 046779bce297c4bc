namespace SRDebugger
{
	/// <summary>
	/// Default debug panel tabs.
	/// </summary>
	public enum DefaultTabs
	{
        /// <summary>
        /// <see cref="SystemInformationTab"/>
        /// </summary>
        SystemInformation = 0,

        /// <summary>
        /// <see cref="OptionsTab"/>
        /// </summary>
        Options = 1,

        /// <summary>
        /// <see cref="ConsoleTab"/>
        /// </summary>
        Console = 2,

        /// <summary>
        /// <see cref="ProfilerTab"/>
        /// </summary>
        Profiler = 3,

        /// <summary>
        /// <see cref="BugReporterTab"/>
        /// </summary>
        BugReporter = 4
	}
}
