namespace SRDebugger {
	/// <summary>
	/// Callback delegate reporting the end of an action as a success flag.
	/// </summary>
	public delegate void ActionCompleteCallback(bool success);
}
