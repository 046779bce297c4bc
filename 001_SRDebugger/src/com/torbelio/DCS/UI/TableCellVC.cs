/*
 * A Toggle-backed table cell that reports selection changes, with itself and the new state,
 * through a UnityEvent. OnEnable clears the index and subscribes to the toggle; OnDisable
 * unsubscribes.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace com.torbelio.DCS.UI {
    [RequireComponent (typeof(Toggle))]
    public class TableCellVC : MonoBehaviour {
        [Serializable]
        public class CellSelectionChangeEvent : UnityEvent<TableCellVC, bool> {}
        public CellSelectionChangeEvent CellSelectionChanged;
        
        /// <summary>
        /// Defaults to the runtime type name, so cells of one concrete class share an identifier
        /// unless overridden.
        /// </summary>
        public virtual string ReuseIdentifier => GetType().Name;
        
        private int? _index;
        public int? Index {
            get { return _index; }
            set {
                // Only the first assignment after enable takes effect; later ones log an error and
                // keep the old value.
                if (_index == null) {
                    _index = value;
                } else {
                    Log.Error("Cell's row is already set!");
                }
            }
        }
        
        private Toggle _toggle;
        public Toggle Toggle {
            get {
                if (_toggle == null) {
                    _toggle = GetComponent<Toggle>();
                }
                return _toggle;
            }
        }
        
        protected virtual void Awake() {
            Toggle.isOn = false;
        }
        
        protected virtual void OnEnable() {
            // Clearing here lets a re-enabled cell accept a new index.
            _index = null;
            Toggle.onValueChanged.AddListener(OnSelectionChanged);
        }

        protected virtual void OnDisable() {
            Toggle.onValueChanged.RemoveListener(OnSelectionChanged);
        }
        
        protected virtual void OnSelectionChanged(bool isSelected) {
            // Passing this cell lets one listener tell which cell changed.
            CellSelectionChanged.Invoke(this, isSelected);
        }
    }
}
