// Stand-in for Unity's UnityEngine.UI.Selectable, ColorBlock and Button: interactable state, selection through
// the EventSystem, and Button.onClick raised by a pointer click (StandInPointer) or onClick.Invoke().
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor;
        public Color highlightedColor;
        public Color pressedColor;
        public Color disabledColor;

        public static ColorBlock defaultColorBlock
        {
            get
            {
                return new ColorBlock
                {
                    normalColor = Color.white,
                    highlightedColor = new Color(0.96f, 0.96f, 0.96f, 1f),
                    pressedColor = new Color(0.78f, 0.78f, 0.78f, 1f),
                    disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f),
                };
            }
        }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, ISelectHandler, IDeselectHandler
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }

        private static readonly List<Selectable> s_all = new List<Selectable>();
        private bool _interactable = true;
        // References are typed Object so the stand-in fill leaves them unset; Instantiate copies them.
        [SerializeField] private Object _targetGraphic;
        private ColorBlock _colors = ColorBlock.defaultColorBlock;
        private Transition _transition = Transition.ColorTint;

        static Selectable() { HeadlessPlayer.OnReset += () => s_all.Clear(); }

        // Every enabled Selectable, in the order they were enabled.
        public static List<Selectable> allSelectables { get { return s_all; } }

        public bool interactable
        {
            get { return _interactable; }
            set
            {
                if (_interactable == value) return;
                _interactable = value;
                var es = EventSystem.current;
                if (!value && es != null && es.currentSelectedGameObject == gameObject && !es.alreadySelecting)
                    es.SetSelectedGameObject(null);
            }
        }

        public Transition transition { get { return _transition; } set { _transition = value; } }
        public ColorBlock colors { get { return _colors; } set { _colors = value; } }

        // Unset, it is the Graphic on this GameObject (as Unity assigns it when the control is made).
        public Graphic targetGraphic
        {
            get { return _targetGraphic ? (Graphic)_targetGraphic : (Graphic)(_targetGraphic = GetComponent<Graphic>()); }
            set { _targetGraphic = value; }
        }

        public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }

        // interactable and not blocked by a non-interactable CanvasGroup above.
        public virtual bool IsInteractable()
        {
            if (!_interactable) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                var g = t.GetComponent<CanvasGroup>();
                if (g == null || !g.enabled) continue;
                if (!g.interactable) return false;
                if (g.ignoreParentGroups) break;
            }
            return true;
        }

        // A control made with Unity's UI menu carries an Image for its target graphic; a blank one gets it here.
        protected override void Awake() { if (GetComponent<Graphic>() == null) gameObject.AddComponent<Image>(); }
        protected override void OnEnable() { if (!s_all.Contains(this)) s_all.Add(this); }

        protected override void OnDisable()
        {
            s_all.Remove(this);
            var es = EventSystem.current;
            if (es != null && es.currentSelectedGameObject == gameObject && !es.alreadySelecting) es.SetSelectedGameObject(null);
        }

        public virtual void Select()
        {
            var es = EventSystem.current;
            if (es == null || es.alreadySelecting) return;
            es.SetSelectedGameObject(gameObject);
        }

        // No layout is computed: "down" is the next enabled, interactable Selectable in allSelectables, "up"
        // the previous one; null past either end.
        public Selectable FindSelectableOnDown() { return Neighbour(1); }
        public Selectable FindSelectableOnUp() { return Neighbour(-1); }

        private Selectable Neighbour(int step)
        {
            for (int i = s_all.IndexOf(this) + step; i >= 0 && i < s_all.Count; i += step)
                if (s_all[i] != null && s_all[i].IsInteractable()) return s_all[i];
            return null;
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) Select();
        }

        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent _onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return _onClick; } set { _onClick = value; } }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) _onClick.Invoke();
        }
    }
}
