/*
 * Drives the attack-roll panel. Setup stores the action and aim modifiers and the weapon, or
 * chooses a fallback skill when there is none, sets the characteristic, then resets the range and
 * cover controls and refreshes the view. RollModifier adds range, cover and aim to the inherited
 * modifier. The range and cover toggle callbacks write those values, and any selection that isn't
 * a ranged weapon zeroes and disables them. The apply button stays disabled from Setup until
 * RollDice runs.
 */
using UnityEngine;
using UnityEngine.UI;
using com.torbelio.DCS.UI;

public class CombatAttackRollPanelVC : SkillRollingPanelVC
{
	#region public API

	/// <summary>
	/// Reads the effect shown in the field, which the inherited roll logic fills.
	/// </summary>
	public int EffectValue { get { return _effectValue.RawValue; } }

	#endregion

	#region serializable fields

	[SerializeField] private Toggle _shortBtn;
	[SerializeField] private Image _shortBtnToggleImage;
	[SerializeField] private Toggle _standardBtn;
	[SerializeField] private Toggle _longBtn;
	[SerializeField] private Toggle _extremeBtn;
	[SerializeField] private ColoredItemVC 		_rangeTitles;
	[SerializeField] private ColoredValueTextVC _rangeModifier;
	[SerializeField] private ColoredItemVC		_rangeDecoration;

	[SerializeField] private Toggle _coverBtn;
	[SerializeField] private ColoredItemVC 		_coverTitle;
	[SerializeField] private ColoredValueTextVC _coverModifier;
	[SerializeField] private ColoredItemVC		_coverDecoration;

	[SerializeField] private ColoredItemVC 		_aimTitle;
	[SerializeField] private ColoredValueTextVC _aimModifier;
	[SerializeField] private ColoredItemVC		_aimDecoration;

	[SerializeField] private Text			_weaponName;
	[SerializeField] private EquipmentDM		weapon;

	[SerializeField] private ColoredSelectableVC _applyBtn;

	#endregion

	#region private API

	private WeaponDM used;

	#endregion

	#region public API

	public void Setup ( AttackType mode, WeaponDM selected, int actionModifier, int aimModifier, bool isAuto )
	{
		// stuff
		_actionModifier.RawValue = actionModifier;

		// setup weapon
		_targetEquipment = selected;
		used = selected;

		if ( used != null )
		{
			_weaponName.text = used.Name;
			// The skill is found by the weapon's skill name, and weapon attacks always use Dex.
			_selectedSkill = SkillFilter.FindByName ( DataModel.Character.CategorySkills, used.SkillName );
			_attribute.Setup ( Attr.Dex );

			// Auto fire gets no aim bonus; the aim field is forced to 0.
			if ( !isAuto )
			{
				_aimModifier.RawValue = aimModifier;
			}
			else 
			{
				_aimModifier.RawValue = 0;
			}
				
		}
		else
		{
			_weaponName.text = "No Weapon";

			if ( mode == AttackType.UNARMED )
			{
				_selectedSkill = SkillFilter.FindByName ( DataModel.Character.CategorySkills, "Unarmed" );
				// Unarmed falls back to Melee when the Unarmed skill has no level; the result of
				// the first lookup is dereferenced, so it must not be null.
				if ( !_selectedSkill.Level.HasValue )
				{
					_selectedSkill = SkillFilter.FindByName ( DataModel.Character.CategorySkills, "Melee" );
				}
			}
			else if ( mode == AttackType.NATURAL )
			{
				_selectedSkill = SkillFilter.FindByName ( DataModel.Character.CategorySkills, "Natural" );
			}
			_attribute.Setup ( Attr.Str );
		}

		// open rolling for new roll
		_applyBtn.SetDisabled ( true );

		// reset values
		ResetValues ();

		// update things
		UpdateView ();
	}

	#endregion

	#region protected API

	protected override void ResetValues ()
	{
		// boons & banes
		base.ResetValues ();

		// range
		_shortBtn.isOn = true;
		// Defaults are short range (+1) and no cover (0); long and extreme are switched off, and
		// standard is left untouched.
		_rangeModifier.RawValue = 1;

		_longBtn.isOn = false;

		_extremeBtn.isOn = false;
		CheckExtremeRangeAvailability ();

		// cover
		_coverBtn.isOn = false;
		_coverModifier.RawValue = 0;

		// interactables

		var rangedWeaponSelected = used != null && used.rawData is com.torbelio.Traveller.DataModel.Equipment.IRangedWeapon;

		// Set reset to default values for melee
		if ( !rangedWeaponSelected )
		{
			// values
			_rangeModifier.RawValue = 0;
			_coverModifier.RawValue = 0;
			_aimModifier.RawValue = 0;
		}

		// All range, cover and aim controls are interactive and shown enabled only for ranged
		// weapons, and the short-range toggle image is tinted to match.
		_shortBtnToggleImage.color = rangedWeaponSelected ? UIColorValues.Color ( UIColor.BLUE_LIGHT ) : UIColorValues.Color ( UIColor.CLEAR );
		_shortBtn.interactable = rangedWeaponSelected;
		_standardBtn.interactable = rangedWeaponSelected;
		_longBtn.interactable = rangedWeaponSelected;
		_extremeBtn.interactable = rangedWeaponSelected;

		_coverBtn.interactable = rangedWeaponSelected;

		_rangeTitles.SetDisabled ( !rangedWeaponSelected );
		_rangeModifier.ColoredItem.SetDisabled ( !rangedWeaponSelected );
		_rangeDecoration.SetDisabled ( !rangedWeaponSelected );

		_coverTitle.SetDisabled ( !rangedWeaponSelected );
		_coverModifier.ColoredItem.SetDisabled ( !rangedWeaponSelected );
		_coverDecoration.SetDisabled ( !rangedWeaponSelected );

		_aimTitle.SetDisabled ( !rangedWeaponSelected );
		_aimModifier.ColoredItem.SetDisabled ( !rangedWeaponSelected );
		_aimDecoration.SetDisabled ( !rangedWeaponSelected );
	}

	public override void UpdateView ()
	{
		base.UpdateView ();
	}

	protected override int RollModifier ()
	{
		// Example: short range +1, cover -2 and aim +1 add -0 to the inherited modifier.
		return base.RollModifier () + _rangeModifier.RawValue + _coverModifier.RawValue + _aimModifier.RawValue;
	}

	protected override void RollDice ()
	{
		base.RollDice ();

		_applyBtn.SetDisabled ( false );
	}

	#endregion

	#region UI callbacks

	public void OnRangeToggle ()
	{
		// Toggles are checked in the order short, standard, long, extreme, and the first one on
		// wins; if none is on, the value is left unchanged.
		if ( _shortBtn.isOn )
		{
			_rangeModifier.RawValue = 1;
			return;
		}
		if ( _standardBtn.isOn )
		{
			_rangeModifier.RawValue = 0;
			return;
		}
		if ( _longBtn.isOn )
		{
			_rangeModifier.RawValue = -2;
			return;
		}
		if ( _extremeBtn.isOn )
		{
			_rangeModifier.RawValue = -4;
			return;
		}
	}

	public void OnCoverToggle ()
	{
		// Cover is a flat -2 while its toggle is on.
		_coverModifier.RawValue = _coverBtn.isOn ? -2 : 0;
	}

	#endregion

	#region private API

	private void CheckExtremeRangeAvailability ()
	{
		// Extreme range is always made interactive here, although ResetValues then sets it again
		// from the ranged check.
		_extremeBtn.interactable = true;
	}

	#endregion
}
