// Stand-in for Unity's UnityEngine.UI.Toggle and ToggleGroup: isOn raises onValueChanged; a group keeps at most
// one of its enabled toggles on, and (without allowSwitchOff) one on once any was.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        private bool _isOn;
        // Typed Object so the stand-in fill leaves it unset; Instantiate copies it as Unity does.
        [SerializeField] private Object _group;
        // Serialized, as Unity's is, so that a copy of a prefab keeps the calls wired to it.
        [SerializeField] private ToggleEvent _onValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged { get { return _onValueChanged; } set { _onValueChanged = value; } }

        public bool isOn { get { return _isOn; } set { Set(value, true); } }

        public void SetIsOnWithoutNotify(bool value) { Set(value, false); }

        public ToggleGroup group
        {
            get { return _group as ToggleGroup; }
            set
            {
                if (group != null) group.UnregisterToggle(this);
                _group = value;
                if (group != null && isActiveAndEnabled) Join();
            }
        }

        private bool InGroup { get { return group != null && gameObject.activeInHierarchy; } }

        private void Join()
        {
            group.RegisterToggle(this);
            if (_isOn) group.NotifyToggleOn(this);
        }

        private void Set(bool value, bool sendCallback)
        {
            if (_isOn == value) return;
            // A group that allows no switch-off keeps its last toggle on, and says so again.
            if (!value && InGroup && !group.allowSwitchOff && !group.ActiveToggles().Any(t => t != this))
            {
                if (sendCallback) _onValueChanged.Invoke(true);
                return;
            }
            _isOn = value;
            if (value && InGroup) group.NotifyToggleOn(this, sendCallback);
            if (sendCallback) _onValueChanged.Invoke(_isOn);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (group != null) Join();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            if (group != null) group.UnregisterToggle(this);
        }

        protected override void OnDestroy()
        {
            if (group != null) group.UnregisterToggle(this);
            base.OnDestroy();
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        private readonly List<Toggle> _toggles = new List<Toggle>();
        private bool _allowSwitchOff;

        public bool allowSwitchOff { get { return _allowSwitchOff; } set { _allowSwitchOff = value; } }

        internal void RegisterToggle(Toggle toggle) { if (!_toggles.Contains(toggle)) _toggles.Add(toggle); }
        internal void UnregisterToggle(Toggle toggle) { _toggles.Remove(toggle); }

        // Turns every other toggle of the group off.
        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            bool keep = _allowSwitchOff;
            _allowSwitchOff = true;
            try
            {
                foreach (var t in _toggles.ToArray())
                {
                    if (t == toggle || !t) continue;
                    if (sendCallback) t.isOn = false;
                    else t.SetIsOnWithoutNotify(false);
                }
            }
            finally { _allowSwitchOff = keep; }
        }

        public bool AnyTogglesOn() { return _toggles.Any(t => t && t.isOn); }

        public IEnumerable<Toggle> ActiveToggles() { return _toggles.Where(t => t && t.isOn).ToList(); }

        public void SetAllTogglesOff(bool sendCallback = true)
        {
            bool keep = _allowSwitchOff;
            _allowSwitchOff = true;
            try
            {
                foreach (var t in _toggles.ToArray())
                {
                    if (sendCallback) t.isOn = false;
                    else t.SetIsOnWithoutNotify(false);
                }
            }
            finally { _allowSwitchOff = keep; }
        }

        // As in Unity: without allowSwitchOff a group starts with exactly one toggle on.
        protected override void Start()
        {
            if (_allowSwitchOff || _toggles.Count == 0) return;
            var on = ActiveToggles().FirstOrDefault();
            if (on == null) _toggles[0].isOn = true;
            else NotifyToggleOn(on);
        }
    }
}
