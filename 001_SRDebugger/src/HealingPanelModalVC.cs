/*
 * Healing panel. It builds its layout for one of the healing modes and spreads a heal amount
 * across the END, STR and DEX attribute toggles. It also computes the daily healing total for the
 * MedicalCare and Natural modes. Setting Mode rebuilds the layout. The modifier buttons, the input
 * callbacks and the toggles each call UpdateView, which copies the heal input into RawValue and
 * redistributes it. The result decides whether Apply is enabled. The list of toggled attributes is
 * shared state: the order in which attributes were switched on decides which one absorbs the heal
 * first.
 */
using System.Collections.Generic;
using System.Linq;
using com.torbelio.DCS.UI;
using com.torbelio.Traveller.DataModel;
using UnityEngine;
using UnityEngine.UI;

public class HealingPanelModalVC : EndStrDexManagerVC {
	private HealingMode _mode;
	public HealingMode Mode {
		get => _mode;
		// Assigning a mode re-runs the whole layout setup, even when the new mode equals the
		// current one.
		set {
			_mode = value;
			SetupForMode(_mode);
		}
	}
	// For Modifier Buttons
	[SerializeField]
	private ColoredToggleVC _firstAidBtn;
	[SerializeField]
	private ColoredToggleVC _surgeryBtn;
	[SerializeField]
	private ColoredToggleVC _medicalCareBtn;
	[SerializeField]
	private ColoredToggleVC _naturalRecoveryBtn;
	[SerializeField]
	private ColoredToggleVC _brainBtn;
	[SerializeField]
	private Image _brainIcon;
	
	[SerializeField]
	private GameObject _healObject;
	[SerializeField]
	private ColoredValueInputVC _healValue;
	
	[SerializeField]
	private GameObject _damageValueObject;

	[SerializeField]
	private ToggleGroup _attributesGroup;
	[SerializeField]
	private DieHexVC _hex;
	[SerializeField]
	private AttributeVC _endDouble;
	
	[SerializeField]
	private GameObject _medicObject;	
	[SerializeField]
	private ColoredValueInputVC _medicValue;
	
	[SerializeField]
	private GameObject _durationObject;

	[SerializeField]
	private GameObject _periodSelectionObject;	
	[SerializeField]
	private ColoredToggleVC _perDayBtn;
	[SerializeField]
	private ColoredToggleVC _perHourBtn;
	[SerializeField]
	private GameObject _perDayNoticeObject;

	[SerializeField]
	private ColoredValueTextVC _totalHealingValue;

	[SerializeField]
	private Text _cancelBtnText;
	/// <summary>
	/// Each enable re-binds the hex press handler and the medic input callback. It also recomputes
	/// which mode buttons are available from the character's current state.
	/// </summary>
	protected override void OnEnable() {
		base.OnEnable();
		_hex.OnPressedCallback = OnHexWasPressed;
		_medicValue.Setup(OnHealInputChanged);
		CheckAvailableModes();
	}

	protected override void Awake() {
		// The field and the list are set before base.Awake, which may already trigger toggle
		// callbacks that use the list.
		_isDamaging = false;
		_toggledAttributes = new List<AttributeToggleVC>();
		base.Awake();
	}

	public override void UpdateView() {
		base.UpdateView();
		// The heal input is copied into RawValue before the spread. The total is recomputed last
		// because it reads the hex roll and the medic value.
		RawValue = _healValue.RawValue;
		SpreadHealingToAttributes();
		_totalHealingValue.RawValue = CalculateHealingValue();
	}
	
	public int CalculateHealingValue() {
		int result = 0;
		if (_mode == HealingMode.MedicalCare) {
			// MedicalCare: 2, plus the medic value, plus the END modifier, multiplied by 24 when
			// per-hour is selected. Example: medic value 2 and END modifier +1 give 5, or 120 per
			// hour.
			result = 2;
			result += _medicValue.RawValue;
			result += DataModel.Character.rawCharacter.getAttributeModifier("END");
			if(_perHourBtn.IsOn) { result *= 24; }
		} else if (_mode == HealingMode.Natural) {
			// Natural: the END modifier plus the last hex roll, with 0 before any roll. Example:
			// modifier -1 and a roll of 4 give 3.
			result += DataModel.Character.rawCharacter.getAttributeModifier("END");
			result += _hex.LastRoll.GetValueOrDefault();
		}
		return result;
	}
	
    public void OnModeBtns(HealingToggleVC button) {
    }

    private void SetupForMode(HealingMode mode) {
	    // The damage indicator starts hidden in every mode. SpreadHealingToAttributes shows it
	    // again when the heal input goes negative.
	    _damageValueObject.gameObject.SetActive(false);
	    
	    if (mode == HealingMode.FirstAid || mode == HealingMode.Surgery) {
		    _healObject.gameObject.SetActive(true);
		    // The heal input resets to 0, and Apply stays disabled until a spread uses the amount
		    // up exactly.
		    _healValue.RawValue = 0;
		    _hex.gameObject.SetActive(false);
		    _endDouble.gameObject.SetActive(false);
		    
		    _medicObject.SetActive(false);
		    _durationObject.gameObject.SetActive(false);

		    _applyBtn.gameObject.SetActive(true);
		    _applyBtn.SetDisabled(true);
		    
		    // The cancel button moves and is relabelled for each mode. In the per-day modes it
		    // reads "APPLY" and replaces the hidden Apply button.
		    _cancelBtn.transform.SetLocalPositionX(256f);
		    _cancelBtnText.text = "CANCEL";
		    
		    HideToggles(false);

		    ResetNotToggledAttributes();
	    } else if (mode == HealingMode.MedicalCare || mode == HealingMode.Natural) {
		    _healObject.gameObject.SetActive(false);
		    _durationObject.gameObject.SetActive(true);

		    _applyBtn.gameObject.SetActive(false);
			_cancelBtn.transform.SetLocalPositionX(222f);
		    _cancelBtnText.text = "APPLY";
		    
		    _hex.gameObject.SetActive(true);
		    HideToggles(true);
		    if (mode == HealingMode.MedicalCare) {
			    _hex.Selectable = false;
			    // The MedicalCare hex is fixed at 2 and cannot be pressed. This matches the base
			    // of 2 used in CalculateHealingValue.
			    _hex.Setup(true, 2);
			    _hex.GetComponent<RectTransform>().anchoredPosition = new Vector2(278f, 118f);
			    
			    _endDouble.gameObject.SetActive(true);
			    _endDouble.GetComponent<RectTransform>().anchoredPosition= new Vector2(476f, 321f);

			    _medicObject.SetActive(true);
			    _medicValue.RawValue = 2;
			    
			    _periodSelectionObject.gameObject.SetActive(true);
			    _perDayNoticeObject.gameObject.SetActive(false);
			    // The per-day/per-hour choice resets to per day on every setup, so the ×24
			    // multiplier starts off.
			    _perDayBtn.IsOn = true;
			    _perHourBtn.IsOn = false;
		    } else {
			    _hex.Selectable = true;
			    // In Natural mode the hex starts empty and can be pressed. The cancel/apply button
			    // stays disabled until OnHexWasPressed rolls a value.
			    _hex.Setup(true, null);
			    _hex.GetComponent<RectTransform>().anchoredPosition = new Vector2(300f, 0f);
			    _hex.OnPressedCallback = OnHexWasPressed;
			    
			    _endDouble.gameObject.SetActive(true);
			    _endDouble.GetComponent<RectTransform>().anchoredPosition= new Vector2(474f, 204f);

			    _medicObject.SetActive(false);
			    
			    _periodSelectionObject.gameObject.SetActive(false);
			    _perDayNoticeObject.gameObject.SetActive(true);

			    _cancelBtn.SetDisabled(true);
		    }
	    }

	    // Only the button for the current mode stays enabled. The brain mode button is always
	    // disabled.
	    _firstAidBtn.SetDisabled(Mode != HealingMode.FirstAid);
	    _surgeryBtn.SetDisabled(Mode != HealingMode.Surgery);
	    _medicalCareBtn.SetDisabled(Mode != HealingMode.MedicalCare);
	    _naturalRecoveryBtn.SetDisabled(Mode != HealingMode.Natural);
	    _brainBtn.SetDisabled(true);
    }

    private void CheckAvailableModes() {
	    // First aid is offered only while the character carries the needsFirstAid state.
	    bool firstAid = DataModel.Character.States().Contains(ManualHealthState.needsFirstAid);
	    _firstAidBtn.SetDisabled(!firstAid);
	    
	    int injureAmount = DataModel.Character.rawCharacter.getAttributes().Count(a => a.Injured);
	    // Surgery is offered only when at least three attributes are injured. MedicalCare and
	    // Natural are always disabled here.
	    bool surgery = injureAmount >= 3;
	    _surgeryBtn.SetDisabled(!surgery);
	    
	    _medicalCareBtn.SetDisabled(true);
	    _naturalRecoveryBtn.SetDisabled(true);
    }

    private void HideToggles(bool hide) {
	    StrAttribute.HideToggle(hide);
	    EndAttribute.HideToggle(hide);
	    DexAttribute.HideToggle(hide);
    }

    private void OnHexWasPressed(DieHexVC pressedHex) {
	    // The roll is a single six-sided die, and it is shown on the hex. A roll also unlocks the
	    // cancel/apply button used in Natural mode.
	    var roll = new DiceRollDSix(1, 0);
	    _hex.Setup(true, roll.Result);
	    _cancelBtn.SetDisabled(false);
    }

    public void OnMedicModifierBtns(bool increase) {
	    if (increase) _medicValue.RawValue++;
	    else {
		    // The medic value never goes below 0.
		    if (_medicValue.RawValue > 0) {
			    _medicValue.RawValue--;
		    }
	    }
	    UpdateView();
    }
    
    public void OnHealModifierBtns(bool increase) {
	    if (increase) _healValue.RawValue++;
	    else {
		    // The heal value can go below 0 only in Surgery mode. A negative value counts as
		    // damage in the spread.
		    if (_healValue.RawValue > 0 || Mode == HealingMode.Surgery) {
			    _healValue.RawValue--;
		    }
	    }
	    UpdateView();
    }
    
    private void OnHealInputChanged() {
	    UpdateView();
    }
    
    public void OnPeriodSelectionBtns(Toggle button) {
	    // Both period toggles call this handler, but only the one being switched on triggers a
	    // refresh. This avoids a second update from the toggle being switched off.
	    if (button.isOn) {
		    UpdateView();
	    }
    }

    private List<AttributeToggleVC> _toggledAttributes;
    /// <summary>
    /// Toggle order is preserved, so the first attribute switched on receives the heal first.
    /// </summary>
    protected override void OnAttributeToggle (AttributeToggleVC toggle) {
	    if (toggle.Toggle.isOn) {
		    _toggledAttributes.Add(toggle);
	    } else {
		    _toggledAttributes.Remove(toggle);
	    }
	    SpreadHealingToAttributes();
    }
    
    protected void SpreadHealingToAttributes() {
	    // The amount is offered to at most three toggled attributes in order. Each call returns
	    // what is left for the next one. Once nothing remains, later toggles are restored to their
	    // original values instead of being changed.
	    int remains = RawValue;
	    
	    if (_toggledAttributes.Count > 0) {
		    remains = AddValueToAttribute(remains, _toggledAttributes[0]);
		    
		    if (_toggledAttributes.Count > 1) {
			    if (remains != 0) {
				    remains = AddValueToAttribute(remains, _toggledAttributes[1]);
			    }
			    else {
				    _toggledAttributes[1].RestoreValues();
			    }

			    if (_toggledAttributes.Count > 2) {
				    if (remains != 0) {
					    remains = AddValueToAttribute(remains, _toggledAttributes[2]);
				    }
				    else {
					    _toggledAttributes[2].RestoreValues();
				    }
			    }
		    }
	    }

	    // Attributes that are not toggled always go back to their stored values, so they cannot
	    // keep an earlier partial heal.
	    ResetNotToggledAttributes();
	    
	    // Ticket US-599 Rule
	    if (remains < 0) {
		    // A negative remainder is treated as fully used, so it does not block Apply.
		    remains = 0;
	    }
	    
	    // Ticket US-599. Changes in the input field is "damaging" characters own attributes
	    if (_healValue.RawValue < 0) {
		    _damageValueObject.gameObject.SetActive(true);
		    // The damage indicator shows the absolute value, so an input of -3 displays 3.
		    _value.text = Mathf.Abs(_healValue.RawValue).ToString();
	    }
	    else _damageValueObject.gameObject.SetActive(false);
	    
	    // Apply needs a non-zero amount that was used up exactly. Example: 4 points with only 3
	    // absorbable leaves 1 and keeps Apply disabled.
	    _applyBtn.SetDisabled((RawValue == 0) || (remains != 0));
	    CheckStates();
    }
    
    private void ResetNotToggledAttributes() {
	    if (!StrAttribute.Toggle.isOn) StrAttribute.RestoreValues();
	    if (!EndAttribute.Toggle.isOn) EndAttribute.RestoreValues();
	    if (!DexAttribute.Toggle.isOn) DexAttribute.RestoreValues();
    }
}
