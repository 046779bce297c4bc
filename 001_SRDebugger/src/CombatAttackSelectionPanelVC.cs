using System.Collections.Generic;
using UnityEngine;
using com.torbelio.DCS.UI;

using _scripts.character_sheet.modal_windows.combat;

public class CombatAttackSelectionPanelVC : UpdatableVC
{
	#region public API

	/// <summary>
	/// Mode is set only through OnWeaponModeBtns, once a toggle turns on.
	/// </summary>
	public CombatWeaponMode Mode { get { return _mode; } }
	public bool IsBurst { get { return _burstMode.IsOn; } }
	public bool IsAuto { get { return _autoMode.IsOn; } }
	#endregion


	#region serializable fields

	private CombatWeaponMode _mode;
	// window, region
	[SerializeField] FFD_AttackWindow _window;
	// weapon toggles
	[SerializeField] private ColoredToggleVC _weaponBtn;
	[SerializeField] private ColoredToggleVC _unarmedBtn;
	[SerializeField] private ColoredToggleVC _naturalBtn;
	// weapon slot toggles
	[SerializeField] private List<CombatAttackWeaponSlotVC> _weaponSlots;
	// mode toggles
	[SerializeField] private AttackModeToggle _singleMode;
	[SerializeField] private AttackModeToggle _burstMode;
	[SerializeField] private AttackModeToggle _autoMode;
	// attack slots
	[SerializeField] private List<CombatAttackSlotVC> _attackSlots;
	// damage slots
	[SerializeField] private List<CombatAttackSlotVC> _damageSlots;
	// apply button
	[SerializeField] private ColoredSelectableVC	_applyBtn;

	#endregion

	#region private API

	private bool _blockWeaponSlotToggles;
	private bool _blockAttackModeToggles;

	private CombatAttackSlotVC _selectedAttackOrDamageSlot;

	private List<AttackModeToggle> _modeToggles;

	private List<AttackModeToggle> ModeToggles
	{
		get
		{
			if ( _modeToggles == null )
			{
				_modeToggles = new List<AttackModeToggle> ( GetComponentsInChildren<AttackModeToggle> ( true ) );
			}

			return _modeToggles;
		}
	}

	#endregion

	#region MonoBehaviour API

	/// <summary>
	/// Weapon slot callbacks are blocked while the mode toggles are forced, so slot handlers do not
	/// call UpdateView halfway through the setup.
	/// </summary>
	protected override void OnEnable ()
	{
		// fix blockers
		_blockWeaponSlotToggles = true;
		// weapon mode
		// if no valid weapons found - block toggle
		if ( FindWeapons ().Count > 0 )
		{
			_weaponBtn.SetDisabled ( false );
			// if weapon btn wasn't selected -> toggle it on
			if ( !_unarmedBtn.IsOn && !_naturalBtn.IsOn )
			{
				_weaponBtn.IsOn = true;
			}
		}
		else
		{
			_weaponBtn.SetDisabled ( true );
			_unarmedBtn.IsOn = true;
		}

		// weapon slots are unblocked
		_blockWeaponSlotToggles = false;
		_blockAttackModeToggles = false;

		// Check Natural Skill
		SkillDM naturalSkill = SkillFilter.FindByName ( DataModel.Character.CategorySkills, "Natural" );
		// The natural attack is available only when the character has a skill named "Natural".
		_naturalBtn.SetDisabled ( naturalSkill == null );

		// update state
		base.OnEnable ();
	}

	#endregion

	#region UI callbacks

	// weapon mode btns
	public void OnWeaponModeBtns ( CombatWeaponToggleVC button )
	{
		if ( button.ColoredToggle.IsOn )
		{
			// execute
			_mode = button.Mode;
			SetupForMode ( _mode );
		}
	}

	// weapon slot btns
	// doesn't turn on/off the toggle!!! it can be done only after selection modal has returned a value
	// and not everytime an item is selected! also if a character plans to yee himself - button will turn off by himself
	// There is nothing to block - just setup
	public void OnWeaponSlotBtns ( CombatAttackWeaponSlotVC button )
	{
		if ( button.ColoredToggle.IsOn && !_blockWeaponSlotToggles )
		{
			// update state
			UpdateView ();
		}
	}

	// attack mode btns
	// doesn't turn on/off the toggle!!! it can be done only after selection modal has returned a value
	// and not everytime an item is selected! also if a character plans to yee himself - button will turn off by himself
	public void OnAttackModeBtns ( AttackModeToggle button )
	{
		if ( button.IsOn && !_blockAttackModeToggles )
		{
			// update state
			UpdateView ();
		}
	}

	// attack slot btns, that also opens skill selection window
	// While there are no _eligible weapons_ for WEAPON mode means that every slot is blocked and they can't even pop-up modals
	// For other modes that means at least ONE first slot user can press to get into modal
	// In such case we need to easily change the mode of a selection modal to DAMAGE when an attack roll is applied!!!
	public void OnAttackOrDamageSlotBtns ( CombatAttackSlotVC slot )
	{
		// save selected slot, but don't update values
		_selectedAttackOrDamageSlot = slot;
		
		// if pressed button isn't attack button - that's damage button - nothing to check - skipping disabling
		if ( !slot.IsAttack )
		{
			// get attack slot value
			int i = _damageSlots.IndexOf ( slot );
			// Assumes damage and attack slots are parallel lists with the same index per attack.
			int attackValue = _attackSlots[i].ValueField.RawValue;
		}
	}

	/// <summary>
	/// Must follow an attack-slot selection; the index maps the attack slot to its paired damage
	/// slot.
	/// </summary>
	public void SwitchToDamageSlot ()
	{
		int i = _attackSlots.IndexOf ( _selectedAttackOrDamageSlot );
		_selectedAttackOrDamageSlot = _damageSlots[i];
	}

	/// <summary>
	/// Writes into whichever slot is currently selected, so SwitchToDamageSlot must run first when
	/// a damage roll is applied.
	/// </summary>
	public void ApplyRoll ( int rollResult )
	{
		// activate and allow to set new value to the damage slot
		_selectedAttackOrDamageSlot.Setup ( true );

		// apply damage value the user rolled
		_selectedAttackOrDamageSlot.ApplyResult ( rollResult );
	}

	#endregion

	#region private API

	private void SetupForMode ( CombatWeaponMode mode )
	{
		if ( mode == CombatWeaponMode.Weapon )
		{
			// find all weapons
			List<EquipmentDM> weapons = FindWeapons ();

			// setup
			for ( int i = 0; i < 4; i++ )
			{
				if ( i < weapons.Count )
				{
					_weaponSlots[i].Setup ( weapons[i] );
				}
				else
				{
					_weaponSlots[i].Setup ( null );
				}
			}
		}
		else
		{
			// set each weapon slot to empty
			foreach ( CombatAttackWeaponSlotVC slot in _weaponSlots )
			{
				slot.Setup ( null );
			}
		}
		UpdateView ();
	}

	public override void UpdateView ()
	{
		base.UpdateView ();

		if ( _mode == CombatWeaponMode.Weapon )
		{
			// check if we have a selected weapon, and if yes - setup for modes in depence of the weapon
			WeaponDM weapon = FindSelectedWeapon ();
			if ( weapon != null )
			{
				SetupForSelectedWeapon ( weapon );
				// damage slots are handled only here, other "modes" are handled by OnAttackOrDamageSlotBtns class method
			}
			else
			{
				// nothing is selected - skill isn't chosen
				// reset weapon slots, block mode btns and block all slots
				foreach ( CombatAttackWeaponSlotVC slot in _weaponSlots )
				{
					slot.Setup ( null );
				}
				foreach ( AttackModeToggle toggle in ModeToggles )
				{
					toggle.SetInteractable ( false );
				}
				// There are five attack and damage slots, and both lists are indexed 0 to 4.
				for ( int i = 0; i < 5; i++ )
				{
					_attackSlots[i].Setup ( false );
				}
			}
		}
		else
		{
			foreach ( AttackModeToggle toggle in ModeToggles )
			{
				toggle.SetInteractable ( false );
			}

			for ( int i = 0; i < 5; i++ )
			{
				// Unarmed and natural modes allow only the first attack slot.
				_attackSlots[i].Setup ( i == 0 );
			}
		}

		// damage slots are displayed the same no matter what weapon mode is selected
		for ( int i = 0; i < 5; i++ )
		{
			// if corresponding attack slot was applied - enable damage slot
			bool isDamageEnabled = _attackSlots[i].IsActive && _attackSlots[i].WasApplied && _attackSlots[i].ValueField.RawValue >= 0;
			_damageSlots[i].Setup ( isDamageEnabled );
		}

		// if no eligible weapon, but Natural (or Unarmed) attack - activate
		// if first attack is negative(-1, -2,...) - allow user to click Apply button
		bool canApply = _attackSlots[0].ValueField.RawValue < 0
					|| ( _damageSlots[0].IsActive && _damageSlots[0].WasApplied );
		_applyBtn.SetDisabled ( !canApply );
	}

	private void SetupForSelectedWeapon ( WeaponDM weapon )
	{
		Debug.LogFormat ( "selected: {0}, auto: {1}, autoAttacks: {2}, burstRounds: {3}", weapon.Name, weapon.IsAutomatic, weapon.AttacksInAutoMode, weapon.RoundsPerBurst );

		// setup mode btns
		foreach ( AttackModeToggle toggle in ModeToggles )
		{
			switch ( toggle.Mode )
			{
				case AttackMode.SINGLE: toggle.SetInteractable ( true ); break;
				case AttackMode.RELOAD: toggle.SetInteractable ( false ); break;
				case AttackMode.BURST: toggle.SetInteractable ( weapon.IsAutomatic ); break;
				case AttackMode.AUTO: toggle.SetInteractable ( weapon.IsAutomatic ); break;
				default: Debug.LogError ( "unknown mode toggle: " + toggle.Mode.ToString () ); return;
			}
		}

		// block single mode btn - there is no way to get back to it from other modes
		if ( weapon.IsAutomatic )
		{
			_burstMode.SetInteractable ( true );
			_autoMode.SetInteractable ( true );
		}
		else
		{
			// if user switched back to a non-automatic weapon from automatic weapon - there must be no burst btns lit up
			if ( _burstMode.IsOn || _autoMode.IsOn )
			{
				_blockAttackModeToggles = true;
				_burstMode.IsOn = false;
				_autoMode.IsOn = false;
				_blockAttackModeToggles = false;
			}
			_burstMode.SetInteractable ( false );
			_autoMode.SetInteractable ( false );
		}

		// active attack fields
		int attackCount = _autoMode.IsOn && weapon.IsAutomatic ? weapon.AttacksInAutoMode : 1;
		for ( int i = 0; i < 5; i++ )
		{
			_attackSlots[i].Setup ( i < attackCount );
		}
	}

	public WeaponDM FindSelectedWeapon ()
	{
		CombatAttackWeaponSlotVC slot = _weaponSlots.Find ( item => item.Weapon != null && item.ColoredToggle.IsOn );
		return slot != null ? slot.Weapon as WeaponDM : null;
	}

	private List<EquipmentDM> FindWeapons ()
	{
		return DataModel.Character.InventoryEquipped ().FindAll ( item => item is WeaponDM && !( item as WeaponDM ).IsOption );
	}

	#endregion
}
