/// <summary>
/// Parameterless, void-returning delegate for callbacks that need no arguments or result.
/// </summary>
public delegate void VoidDelegate();
