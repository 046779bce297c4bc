// Stand-in pointer for the headless player (Unity has no such class): the start and the tests click UI through
// it as a mouse would, via the current EventSystem; a disabled or missing EventSystem blocks the click, and so does
// an overlay (CoveredBy), as Unity's raycast meets the overlay first.
namespace UnityEngine.EventSystems
{
    public static class StandInPointer
    {
        // Enter, down, up, click and exit on target (handlers found upwards as Unity does); true when a click
        // handler was reached.
        public static bool Click(GameObject target, Vector2 position = default)
        {
            var es = EventSystem.current;
            if (es == null || !es.isActiveAndEnabled || target == null || !target.activeInHierarchy || CoveredBy(target) != null) return false;
            var data = new PointerEventData(es) { position = position };
            for (var t = target.transform; t != null; t = t.parent)
                ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerEnterHandler);
            var click = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            var press = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler) ?? click;
            if (press != null) ExecuteEvents.Execute(press, data, ExecuteEvents.pointerUpHandler);
            if (click != null && click == press) ExecuteEvents.Execute(click, data, ExecuteEvents.pointerClickHandler);
            for (var t = target.transform; t != null; t = t.parent)
                ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerExitHandler);
            return click != null && click == press;
        }

        // The overlay that takes what is aimed at target, or null: an active raycast-target Image stretched over its
        // parent (anchors at the parent's corners, no inset) covers that parent and the children drawn before it.
        public static GameObject CoveredBy(GameObject target)
        {
            for (Transform t = target.transform, below = null; t != null; below = t, t = t.parent)
                for (int i = below == null ? 0 : below.GetSiblingIndex() + 1; i < t.childCount; i++)
                    if (t.GetChild(i).GetComponent<UI.Image>() is UI.Image o && o.isActiveAndEnabled && o.raycastTarget && Stretched(o.rectTransform))
                        return o.gameObject;
            return null;
        }

        static bool Stretched(RectTransform r) => r.anchorMin.x <= 0 && r.anchorMin.y <= 0 && r.anchorMax.x >= 1 && r.anchorMax.y >= 1
            && r.offsetMin.x <= 0 && r.offsetMin.y <= 0 && r.offsetMax.x >= 0 && r.offsetMax.y >= 0;
    }
}
