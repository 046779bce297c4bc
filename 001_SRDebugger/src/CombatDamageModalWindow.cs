/*
 * Applies damage picked in the panel to the shared character. Apply turns the drop in End, Str and
 * Dex into injuries, adds Wounded when the panel value is positive and Unconscious for stun when
 * End is 0, sends a model-updated message, runs the callback and closes. Setup must give a
 * callback first, since OnApplyBtn invokes it without a check.
 */
using UnityEngine;

// Roll
public class CombatDamageModalWindow : ModalWindowInstant
{
	[SerializeField] private CombatDamagePanelVC _panel;

	private IDataModel _dataModel;
	private System.Action _callbackOnApply;

	protected override void Awake ()
	{
		base.Awake ();

		// shared dataModel
		_dataModel = Locator.L.Request<ReqSharedDataModel, IDataModel> ( new ReqSharedDataModel () );
	}

	public void Setup ( System.Action callbackOnApply )
	{
		_callbackOnApply = callbackOnApply;
	}

	public void OnApplyBtn ()
	{
		// injuries
		CheckAttribute ( Attr.End, _panel.EndAttribute );
		CheckAttribute ( Attr.Str, _panel.StrAttribute );
		CheckAttribute ( Attr.Dex, _panel.DexAttribute );

		// add Wounded state if needed
		if ( _panel.RawValue > 0 )
		{
			_dataModel.Character.AddState ( com.torbelio.Traveller.DataModel.ManualHealthState.Wounded );
		}

		// Check stun and add Unconscious status if needed
		var endValue = _dataModel.Character.FindAttribute ( Attr.End ).RawAttribute.Value;
		// End is read after the injuries above have been applied, so a stun that brought it to 0
		// counts.
		if ( _panel.CurrentMode == CombatDamageMode.Stun && endValue == 0 )
		{
			_dataModel.Character.AddState ( com.torbelio.Traveller.DataModel.ManualHealthState.Unconscious );

		}

		// update DataModel on the sheet
		Hub.H.Send ( new MsgDataModelWasUpdated () );

		// close window
		_callbackOnApply ();
		// The callback runs before the window closes.
		CloseWindow ();
	}

	private void CheckAttribute ( Attr type, AttributeToggleVC toggle )
	{
		// The injury is the current value minus the panel value: End 8 with the panel at 5 applies
		// an injury of 3, and a zero or negative difference applies nothing.
		int injury = _dataModel.Character.FindAttribute ( type ).RawAttribute.Value - toggle.RawValue;
		if ( injury > 0 )
		{
			_dataModel.Character.FindAttribute ( type ).ApplyInjury ( injury );
		}
	}
}
