/*
 * Forwards a subcell toggle's changes as a single event. The event carries the subcell itself when
 * it turns on and null when it turns off.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace com.torbelio.DCS.UI
{

	public class SegmentedTableCellSubcellVC : MonoBehaviour
	{
		[Serializable]
		public class SegmentedTableCellSubcellWasSelectedEvent : UnityEvent<SegmentedTableCellSubcellVC> {}


		public SegmentedTableCellSubcellWasSelectedEvent SegmentedTableCellSubcellWasSelected;

		private Toggle _toggle;


		public Toggle Toggle
		{
			get
			{
				if (_toggle == null)
				{
					_toggle = GetComponent<Toggle>();
				}
				return _toggle;
			}
		}

		protected virtual void OnEnable()
		{
			Toggle.onValueChanged.AddListener(OnToggleValueChanged);
		}

		protected virtual void OnDisable()
		{
			Toggle.onValueChanged.RemoveListener(OnToggleValueChanged);
		}

		public void OnToggleValueChanged(bool isOn)
		{
			// The current toggle state is read rather than the argument, so both always agree
			// here.
			if (Toggle.isOn)
			{
				SegmentedTableCellSubcellWasSelected.Invoke(this);
			}
			else
			{
				SegmentedTableCellSubcellWasSelected.Invoke(null);
			}
		}
	}
}
