// Stand-in for Unity's UnityEngine.UI layout and effect components the scripts and prefabs name (GridLayoutGroup,
// VerticalLayoutGroup, Outline): holders of their settings; only the vertical group lays out (its children from the top,
// its height fitted to them, as the ContentSizeFitter beside it in a scroll list); nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour { }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
        public Vector2 spacing { get; set; } = Vector2.zero;
    }

    public class VerticalLayoutGroup : LayoutGroup
    {
        protected virtual void LateUpdate()
        {
            var rt = (RectTransform)transform;
            var rows = new System.Collections.Generic.List<RectTransform>();
            for (int i = 0; i < rt.childCount; i++)
                if (rt.GetChild(i).gameObject.activeSelf && rt.GetChild(i) is RectTransform r) rows.Add(r);
            float height = 0f;
            foreach (var r in rows) height += r.rect.height;
            rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
            float top = rt.rect.yMax;
            foreach (var r in rows)
            {
                r.localPosition = new Vector3(r.localPosition.x, top - (1f - r.pivot.y) * r.rect.height, r.localPosition.z);
                top -= r.rect.height;
            }
        }
    }

    public class Outline : UIBehaviour { }
}
