namespace SRDebugger {
	/// <summary>
	/// Visibility changed delegate.
	/// </summary>
	public delegate void VisibilityChangedDelegate(bool isVisible);
}
