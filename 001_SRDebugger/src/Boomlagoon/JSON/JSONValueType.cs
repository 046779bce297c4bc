namespace Boomlagoon.JSON {
	/// <summary>
	/// Kinds of JSON value; unnumbered members take 0 to 5, so the default is String.
	/// </summary>
	public enum JSONValueType {
        String,
        Number,
        Object,
        Array,
        Boolean,
        Null
    }
}
