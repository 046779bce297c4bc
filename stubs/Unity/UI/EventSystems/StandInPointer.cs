// Stand-in pointer for the headless player (Unity has no such class): the start and the tests click UI through
// it as a mouse would, via the current EventSystem; a disabled or missing EventSystem blocks the click.
namespace UnityEngine.EventSystems
{
    public static class StandInPointer
    {
        // Enter, down, up, click and exit on target (handlers found upwards as Unity does); true when a click
        // handler was reached.
        public static bool Click(GameObject target, Vector2 position = default)
        {
            var es = EventSystem.current;
            if (es == null || !es.isActiveAndEnabled || target == null || !target.activeInHierarchy) return false;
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
    }
}
