/*
 * Shows one equipment bonus as a titled toggle and calls back through the action given to Setup
 * whenever the toggle changes. The toggle is forced on only during the first Setup after each
 * enable; later Setups keep the current state.
 */
using System;
using com.torbelio.DCS.UI;
using UnityEngine;
using UnityEngine.UI;

public class SkillRollingEquipmentBonusVC : MonoBehaviour {

	[SerializeField] private Text _title = null;
	public Toggle Toggle;
	public int Bonus { get; private set; }

	private bool _firstSetup;
	private Action _onToggle;

	private void OnEnable() {
		_firstSetup = true;
	}

	public bool IsOn() {
		return Toggle.isOn;
	}

	public void Setup(string name, int bonus, Action onToggle) {
		_title.text = name + " [" + bonus.ToSignedString() + "]";
		_onToggle = onToggle;

		Toggle.GetComponent<ColoredToggleVC>().SetDisabled(false);
		// Listeners are removed before isOn is set, so changing the toggle from code does not
		// raise the callback.
		Toggle.onValueChanged.RemoveAllListeners();
		if (_firstSetup) {
			Toggle.isOn = true;
			_firstSetup = false;
		}
		Toggle.onValueChanged.AddListener(OnToggleValueChanged);
	}

	public void TurnOff() {
		_title.text = string.Empty;
		Toggle.onValueChanged.RemoveAllListeners();
		Toggle.isOn = false;
		Toggle.GetComponent<ColoredToggleVC>().SetDisabled(true);
	}

	private void OnToggleValueChanged(bool value) {
		_onToggle();
	}
}
