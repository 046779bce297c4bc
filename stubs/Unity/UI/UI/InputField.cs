// Stand-in for Unity's UnityEngine.UI.InputField: text (cut to characterLimit, filtered by contentType) shows in
// textComponent and raises onValueChanged; focus comes from a click or selection; leaving the field or Enter raises onEndEdit.
// StandInType types characters as a keyboard would (for the start and the tests).
using System;
using System.Text;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable, IPointerClickHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        private string _text = "";
        // Typed Object so the stand-in fill leaves it unset; the Text that shows what is typed.
        [SerializeField] private Object _textComponent;
        private int _characterLimit;
        private bool _focused;
        [SerializeField] private OnChangeEvent _onValueChanged = new OnChangeEvent();
        private SubmitEvent _onEndEdit = new SubmitEvent();

        public OnChangeEvent onValueChanged { get { return _onValueChanged; } set { _onValueChanged = value; } }

        [Obsolete("onValueChange has been renamed to onValueChanged")]
        public OnChangeEvent onValueChange { get { return _onValueChanged; } set { _onValueChanged = value; } }

        public SubmitEvent onEndEdit { get { return _onEndEdit; } set { _onEndEdit = value; } }

        public ContentType contentType { get; set; } = ContentType.Standard;

        // 0 means no limit.
        public int characterLimit
        {
            get { return _characterLimit; }
            set { _characterLimit = Math.Max(0, value); text = _text; }
        }

        public bool isFocused { get { return _focused; } }

        public Text textComponent { get { return _textComponent as Text; } set { _textComponent = value; } }

        public string text
        {
            get { return _text; }
            set
            {
                var sb = new StringBuilder();
                foreach (char c in value ?? "")
                    if (Accepts(sb, c)) sb.Append(c);
                string v = sb.ToString();
                if (_characterLimit > 0 && v.Length > _characterLimit) v = v.Substring(0, _characterLimit);
                if (v == _text) return;
                _text = v;
                if (textComponent != null) textComponent.text = _text;
                _onValueChanged.Invoke(_text);
            }
        }

        private bool Accepts(StringBuilder before, char c)
        {
            switch (contentType)
            {
                case ContentType.IntegerNumber:
                    return char.IsDigit(c) || (c == '-' && before.Length == 0);
                case ContentType.DecimalNumber:
                    return char.IsDigit(c) || (c == '-' && before.Length == 0) || (c == '.' && before.ToString().IndexOf('.') < 0);
                case ContentType.Pin:
                    return char.IsDigit(c);
                case ContentType.Alphanumeric:
                    return char.IsLetterOrDigit(c);
                default:
                    return true;
            }
        }

        public void ActivateInputField()
        {
            if (IsActive() && IsInteractable()) _focused = true;
        }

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

        // Stand-in keyboard: focuses the field, then each character is typed ('\b' erases, Enter ends the
        // edit); nothing is typed into a field that is not interactable.
        public void StandInType(string keys)
        {
            ActivateInputField();
            foreach (char c in keys ?? "")
            {
                if (!_focused) return;
                if (c == '\n' || c == '\r') DeactivateInputField();
                else if (c == '\b') { if (_text.Length > 0) text = _text.Substring(0, _text.Length - 1); }
                else if (_characterLimit == 0 || _text.Length < _characterLimit) text = _text + c;
            }
        }
    }
}
