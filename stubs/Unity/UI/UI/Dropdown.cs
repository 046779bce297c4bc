// Stand-in for Unity's UnityEngine.UI.Dropdown: options, value (kept within the options) raising
// onValueChanged, and the caption Text showing the chosen option. No list is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public OptionData(Sprite image) { this.image = image; }
            public OptionData(string text, Sprite image) { this.text = text; this.image = image; }

            [SerializeField] private string _text;
            [SerializeField] private Object _image;

            public string text { get { return _text; } set { _text = value; } }
            public Sprite image { get { return _image as Sprite; } set { _image = value; } }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] private List<OptionData> _options = new List<OptionData>();
        private int _value;
        // Typed Object so the stand-in fill leaves them unset; Instantiate copies them as Unity does.
        [SerializeField] private Object _captionText, _itemText;
        private DropdownEvent _onValueChanged = new DropdownEvent();

        public List<OptionData> options { get { return _options; } set { _options = value ?? new List<OptionData>(); RefreshShownValue(); } }

        public DropdownEvent onValueChanged { get { return _onValueChanged; } set { _onValueChanged = value; } }

        public int value
        {
            get { return _value; }
            set
            {
                if (value == _value || _options.Count == 0) return;
                _value = Mathf.Clamp(value, 0, _options.Count - 1);
                RefreshShownValue();
                _onValueChanged.Invoke(_value);
            }
        }

        // The label showing the chosen option (a child "Label" Text when none was given, as the default control has).
        public Text captionText { get { return _captionText ? (Text)_captionText : (Text)(_captionText = ChildText("Label")); } set { _captionText = value; RefreshShownValue(); } }

        // The template item's label (a child "Item Label" Text when none was given).
        public Text itemText { get { return _itemText ? (Text)_itemText : (Text)(_itemText = ChildText("Item Label")); } set { _itemText = value; } }

        private Text ChildText(string childName)
        {
            var child = transform.Find(childName);
            if (child == null)
            {
                var go = new GameObject(childName);
                go.transform.SetParent(transform, false);
                child = go.transform;
            }
            var t = child.GetComponent<Text>();
            return t != null ? t : child.gameObject.AddComponent<Text>();
        }

        public void RefreshShownValue()
        {
            captionText.text = _options.Count > 0 && _value >= 0 && _value < _options.Count ? _options[_value].text ?? "" : "";
        }

        public void AddOptions(List<OptionData> newOptions) { _options.AddRange(newOptions); RefreshShownValue(); }

        public void AddOptions(List<string> newOptions)
        {
            foreach (var s in newOptions) _options.Add(new OptionData(s));
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            _options.Clear();
            _value = 0;
            RefreshShownValue();
        }
    }
}
