namespace SRDebugger {
	/// <summary>
	/// Version of the SRDebugger plugin.
	/// </summary>
	public static class VersionInfo {
		/// <summary>
		/// Because this is a const, its value is copied into callers when they compile.
		/// </summary>
		public const string Version = "1.7.0";
	}
}
