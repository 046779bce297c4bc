/*
 * Sort switch on a Toggle: switching it on selects normal order, and each further DetermineState
 * call while it stays on flips between reversed and normal, showing the matching indicator object.
 * Every call made while on raises TableSortingSwitchChanged.
 */
using UnityEngine;
using UnityEngine.UI;
using com.torbelio.DCS.UI;

[RequireComponent(typeof(Toggle))]
public class TableSortingSwitchVC : MonoBehaviour
{
	[SerializeField] private GameObject _normal;
	[SerializeField] private GameObject _reverse;
	[SerializeField] private bool _isDefault;

	public bool IsReversed { get; private set; }
	bool _prevIsOn;
	Toggle _toggle;

	public TableSortingMode NormalMode, ReversedMode;

	#region Events
	
	public TableSortingSwitchChangedEvent TableSortingSwitchChanged;

	[System.Serializable]
	public class TableSortingSwitchChangedEvent : UnityEngine.Events.UnityEvent<TableSortingSwitchVC>{}
	#endregion

	Toggle Toggle {
		get {
			if(_toggle == null) {
				_toggle = GetComponent<Toggle>();
			}
			return _toggle;
		}
	}

	#region Mechanism
	void Awake()
	{
		// Starting with _prevIsOn false makes the default switch begin in normal order and raise
		// its event once.
		Toggle.isOn = _isDefault;
		IsReversed = false;
		_prevIsOn = false;
		DetermineState();
	}

	public void DetermineState () {
		if(Toggle.isOn) {
			if(_prevIsOn) {
				IsReversed = !IsReversed;
				ChangeState(!IsReversed, IsReversed);
			} else {
				IsReversed = false;
				ChangeState(true, false);
			}
			TableSortingSwitchChanged.Invoke(this);
		} else {
			ChangeState(false, false);
		}
		// The recorded state lets the next call tell a fresh selection from a repeated one.
		_prevIsOn = Toggle.isOn;
	}

	void ChangeState (bool normalVisible, bool reversedVisible) {
		if(_normal != null && _reverse != null) {
			_normal.SetActive(normalVisible);
			_reverse.SetActive(reversedVisible);
		}
	}
	#endregion
}
