namespace RPGSuiteCloud.Compression
{
	/// <summary>
	/// Compression mode.
	/// </summary>
	public enum CompressionMode
	{
		/// <summary>
		/// Compress takes the value 1, one after the explicit 0.
		/// </summary>
		Decompress = 0,
		Compress,
	}

	/// <summary>
	/// Matching state.
	/// </summary>
	enum MatchState
	{
		/// <summary>
		/// HasSymbolAndMatch equals HasSymbol | HasMatch, so the values act as bit flags.
		/// </summary>
		HasSymbol = 1,
		HasMatch = 2,
		HasSymbolAndMatch = 3,
	}
}
