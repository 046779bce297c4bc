// Stand-in for Unity's UnityEngine.UI layout and effect components the scripts name (GridLayoutGroup, Outline):
// plain holders of their settings; nothing is laid out or drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour { }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
        public Vector2 spacing { get; set; } = Vector2.zero;
    }

    public class Outline : UIBehaviour { }
}
