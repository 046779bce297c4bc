/*
 * One attack or damage slot: Setup enables or disables its button and value field, and ApplyResult
 * stores a rolled value and marks the slot as applied. Setup zeroes the value only while nothing
 * has been applied, so disabling and re-enabling a slot keeps an applied result.
 */
using UnityEngine;
using com.torbelio.DCS.UI;

public class CombatAttackSlotVC : MonoBehaviour
{
	#region public API

	public ColoredValueTextVC Value;
	public bool IsAttack;
	public bool IsActive { get; private set;}
	public bool WasApplied { get; private set; }
	/// <summary>
	/// Looked up lazily when unset; unlike Awake, this lookup skips inactive children.
	/// </summary>
	public ColoredValueTextVC ValueField { get { if ( Value == null ) { Value = GetComponentInChildren<ColoredValueTextVC> (); } return Value; } }
	private ColoredSelectableVC SlotButton { get { if ( _button == null ) { _button = GetComponentInChildren<ColoredSelectableVC> (); } return _button; } }

	#endregion

	#region serializable fields

	[SerializeField] private ColoredSelectableVC	_button;
	#endregion

	#region MonoBehaviour API

	void Awake ()
	{
		if ( _button == null )
		{
			_button = GetComponentInChildren<ColoredSelectableVC> ( true );
		}
		if ( Value == null )
		{
			Value = GetComponentInChildren<ColoredValueTextVC> ( true );
		}
	}

	#endregion

	#region public API

	public void Setup ( bool active )
	{
		IsActive = active;

		SlotButton.SetDisabled ( !active );
		// Applied results survive Setup, so only a null passed to ApplyResult clears them.
		if ( !WasApplied )
		{
			ValueField.RawValue = 0;
		}
		ValueField.ColoredItem.SetDisabled ( !active );
	}

	public void ApplyResult ( int? newValue )
	{
		// Null clears the value to 0 and resets WasApplied.
		if ( newValue != null )
		{
			ValueField.RawValue = (int) newValue;
			WasApplied = true;
		}
		else
		{
			ValueField.RawValue = 0;
			WasApplied = false;
		}
	}

	#endregion
}
