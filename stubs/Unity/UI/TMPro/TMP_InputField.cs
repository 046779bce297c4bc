// Stand-in for TextMeshPro's TMPro.TMP_InputField (the rich-text input field): like UI.InputField, its text raises
// onValueChanged, and leaving the field raises onEndEdit. Nothing is drawn.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        private string _text = "";
        private bool _focused;
        private OnChangeEvent _onValueChanged = new OnChangeEvent();
        private SubmitEvent _onEndEdit = new SubmitEvent();

        public OnChangeEvent onValueChanged { get { return _onValueChanged; } set { _onValueChanged = value; } }
        public SubmitEvent onEndEdit { get { return _onEndEdit; } set { _onEndEdit = value; } }
        public bool isFocused { get { return _focused; } }

        public string text
        {
            get { return _text; }
            set
            {
                string v = value ?? "";
                if (v == _text) return;
                _text = v;
                _onValueChanged.Invoke(_text);
            }
        }

        /// <summary>
        /// Focus is set at once here, so isFocused is true straight after the call; TextMeshPro's
        /// field only marks itself to activate and takes focus on its next update.
        /// </summary>
        public void ActivateInputField() { if (IsActive() && IsInteractable()) _focused = true; }

        public void DeactivateInputField()
        {
            if (!_focused) return;
            _focused = false;
            _onEndEdit.Invoke(_text);
        }

        public override void OnSelect(BaseEventData eventData) { ActivateInputField(); }
        public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); }
        public virtual void OnPointerClick(PointerEventData eventData) { ActivateInputField(); }

        protected override void OnDisable()
        {
            DeactivateInputField();
            base.OnDisable();
        }
    }
}
