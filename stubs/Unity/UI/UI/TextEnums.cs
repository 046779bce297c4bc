// Stand-in for Unity's text enums UnityEngine.TextAnchor and UnityEngine.FontStyle (used by UI.Text).
namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
}
