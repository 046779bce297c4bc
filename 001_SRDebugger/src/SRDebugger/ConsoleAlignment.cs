namespace SRDebugger {
	/// <summary>
	/// Console placement, top or bottom; the default value is Top.
	/// </summary>
	public enum ConsoleAlignment
	{
		Top,
		Bottom
	}
}
