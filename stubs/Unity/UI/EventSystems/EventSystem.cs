// Stand-in for Unity's UnityEngine.EventSystems.UIBehaviour and EventSystem: the last enabled EventSystem is
// current; disabling it blocks the stand-in pointer (StandInPointer); it keeps the selected GameObject.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }

        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> s_enabled = new List<EventSystem>();
        private GameObject _selected;
        private bool _selecting;

        static EventSystem() { HeadlessPlayer.OnReset += () => s_enabled.Clear(); }

        public static EventSystem current
        {
            get
            {
                s_enabled.RemoveAll(e => e == null);
                return s_enabled.Count > 0 ? s_enabled[s_enabled.Count - 1] : null;
            }
            set
            {
                if (value == null) return;
                s_enabled.Remove(value);
                s_enabled.Add(value);
            }
        }

        public GameObject currentSelectedGameObject { get { return _selected ? _selected : null; } }

        public bool alreadySelecting { get { return _selecting; } }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (_selecting)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            if (selected == currentSelectedGameObject) return;
            _selecting = true;
            try
            {
                if (currentSelectedGameObject != null)
                    ExecuteEvents.Execute(currentSelectedGameObject, pointer, ExecuteEvents.deselectHandler);
                _selected = selected;
                if (selected != null)
                    ExecuteEvents.Execute(selected, pointer, ExecuteEvents.selectHandler);
            }
            finally { _selecting = false; }
        }

        /// <summary>
        /// Enabling makes this system current here, because current is the last enabled one; Unity
        /// also appends an enabled EventSystem but keeps the first enabled one current.
        /// </summary>
        protected override void OnEnable() { current = this; }

        protected override void OnDisable() { s_enabled.Remove(this); }
    }
}
