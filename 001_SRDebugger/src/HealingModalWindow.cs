/*
 * Modal window for healing. It pushes the panel's edited END, STR and DEX values into the shared
 * data model as heals or injuries. The data model comes from the locator in Awake, and Setup sets
 * the panel's mode. Apply and close apply changes differently depending on the mode.
 */
using UnityEngine;

public class HealingModalWindow : ModalWindowInstant {
	[SerializeField]
	private HealingPanelModalVC _window;
	
	private IDataModel _dataModel;
	
	protected override void Awake() {
		base.Awake();
		// The shared data model is resolved once here. Every later call in this class relies on
		// it.
		_dataModel = Locator.L.Request<ReqSharedDataModel, IDataModel>(new ReqSharedDataModel());
	}
	
	public void Setup(HealingMode mode, System.Action callbackOnClose = null) {
		_window.Mode = mode;
		_callbackOnClose = callbackOnClose;
	}
	
    /// <summary>
    /// Each attribute is reconciled against the model. In FirstAid mode the needsFirstAid state is
    /// also cleared. The update message is sent before closing.
    /// </summary>
    public void OnApplyBtn() {
        CheckAttribute(Attr.End, _window.EndAttribute);
        CheckAttribute(Attr.Str, _window.StrAttribute);
        CheckAttribute(Attr.Dex, _window.DexAttribute);
        if (_window.Mode == HealingMode.FirstAid)
        {
            _dataModel.Character.RemoveState(com.torbelio.Traveller.DataModel.ManualHealthState.needsFirstAid);
        }
        Hub.H.Send(new MsgDataModelWasUpdated());
        // base.CloseWindow is called directly, which skips this class's override. Applying
        // therefore never stores TodayHealingValue.
        base.CloseWindow();
    }

    public override void CloseWindow() {
        if (_window.Mode == HealingMode.MedicalCare || _window.Mode == HealingMode.Natural) {
            // In MedicalCare and Natural modes, closing records the panel's computed healing
            // amount as today's value.
            _dataModel.Character.TodayHealingValue = _window.CalculateHealingValue();
        }
        base.CloseWindow();
    }

    private void CheckAttribute(Attr type, AttributeToggleVC toggle) {
        // Example: toggle value 7 against a stored raw value of 5 gives a difference of 2 and
        // Heal(2). A toggle value of 3 gives ApplyInjury(2). Equal values do nothing.
        int difference = toggle.RawValue - _dataModel.Character.FindAttribute(type).RawAttribute.Value;
        if (difference > 0) {
            _dataModel.Character.FindAttribute(type).Heal(difference);
            return;
        } else if ( difference < 0 ) {
            _dataModel.Character.FindAttribute(type).ApplyInjury(Mathf.Abs(difference));
        }
    }
}
