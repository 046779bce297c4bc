// Stand-in for Unity's UnityEngine.UI.Slider and Scrollbar: values kept in range (whole numbers when asked),
// raising onValueChanged when they change.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        private float _min, _max = 1f, _value;
        private bool _wholeNumbers;
        // Serialized, as Unity's is, so that a copy of a prefab keeps the calls wired to it.
        [SerializeField] private SliderEvent _onValueChanged = new SliderEvent();

        public SliderEvent onValueChanged { get { return _onValueChanged; } set { _onValueChanged = value; } }

        public float minValue { get { return _min; } set { _min = value; Set(_value, true); } }
        public float maxValue { get { return _max; } set { _max = value; Set(_value, true); } }
        public bool wholeNumbers { get { return _wholeNumbers; } set { _wholeNumbers = value; Set(_value, true); } }

        public float value { get { return _value; } set { Set(value, true); } }

        public void SetValueWithoutNotify(float input) { Set(input, false); }

        private void Set(float input, bool sendCallback)
        {
            float v = Mathf.Clamp(input, Mathf.Min(_min, _max), Mathf.Max(_min, _max));
            if (_wholeNumbers) v = Mathf.Round(v);
            if (v == _value) return;
            _value = v;
            // Only the number and the event change here; Unity's Slider also moves its fill and
            // handle graphics on every change.
            if (sendCallback) _onValueChanged.Invoke(v);
        }
    }

    public class Scrollbar : Selectable
    {
        [Serializable]
        public class ScrollEvent : UnityEvent<float> { }

        private float _value, _size = 0.2f;
        /// <summary>
        /// Not marked SerializeField here, while the event of Unity's Scrollbar is serialized just
        /// as its Slider's is.
        /// </summary>
        private ScrollEvent _onValueChanged = new ScrollEvent();

        public ScrollEvent onValueChanged { get { return _onValueChanged; } set { _onValueChanged = value; } }

        public float size { get { return _size; } set { _size = Mathf.Clamp01(value); } }

        public float value
        {
            get { return _value; }
            set
            {
                float v = Mathf.Clamp01(value);
                if (v == _value) return;
                _value = v;
                _onValueChanged.Invoke(v);
            }
        }
    }
}
