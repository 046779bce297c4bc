/*
 * Drives the damage-roll panel for an attack. Setup takes the weapon, attack mode, attack modifier
 * and burst flag, then fills the modifier fields, picks how many dice roll and which
 * characteristic is used, and fills the traits text. RollModifier adds those fields together for
 * the inherited roll logic. EffectValue multiplies the last roll plus that sum by the weapon's
 * damage multiplier. The apply button is disabled from OnEnable until RollDice runs, and Setup
 * must run before EffectValue or RollModifier are read, because both dereference _selectedWeapon.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using com.torbelio.DCS.UI;
using com.torbelio.Traveller.DataModel.Equipment;

public class CombatAttackDamageRollPanelVC : SimpleRollPanelVC
{
	#region public API

	/// <summary>
	/// Example: multiplier 10, last roll 7 and modifier 2 give 10 * (7 + 2) = 90; with multiplier 1
	/// the same roll gives 9.
	/// </summary>
	public int EffectValue { get { return _selectedWeapon.GetWeapon ().DamageMultiplier * ( _lastRoll.Result + RollModifier () ); } }

	#endregion

	#region serializable fields

	[SerializeField] private ColoredValueTextVC _attackModifier;

	[SerializeField] private ColoredValueTextVC		_burstTitle;
	[SerializeField] private ColoredValueTextVC 	_burstModifier;
	[SerializeField] private ColoredItemVC			_burstDecoration;

	[SerializeField] private ColoredSelectableVC _applyBtn;

	[SerializeField] private Text x10Label;
	[SerializeField] private Text _weaponTraits;

	#endregion

	#region private API

	private WeaponDM _selectedWeapon;

	#endregion

	#region MonoBehaviour API

	protected override void OnEnable ()
	{
		base.OnEnable ();

		// Disabled on every enable, so a result from an earlier roll can't be applied before a new
		// roll is made.
		_applyBtn.SetDisabled ( true );
	}

	#endregion

	#region public API

	public void Setup ( AttackType mode, WeaponDM selectedWeapon, int attackModifier, bool isBursted )
	{
		_selectedWeapon = selectedWeapon;

		// The weapon's own damage modifier seeds the arbitrary modifier; in WEAPON mode, modifiers
		// of all but the last damage stat are added on top of it further down.
		_arbitraryModifier.RawValue = _selectedWeapon.GetWeapon().DamageModifier;

		// set number of dices
		int dices = 0;
		// The weapon's Damage is used when positive; otherwise only the first character of the
		// loaded ammunition's damage string is parsed, so "3D6" gives 3, and a non-digit first
		// character makes int.Parse throw.
		dices = _selectedWeapon.Damage > 0 
			? _selectedWeapon.Damage 
			: int.Parse ( _selectedWeapon.LoadedAmmo().RawAmmunition.DamageString.Substring ( 0, 1 ) );

		_attackModifier.RawValue = attackModifier;

		if ( isBursted )
		{
			_burstTitle.ColoredItem.SetDisabled ( false );
			_burstModifier.ColoredItem.SetDisabled ( false );
			// Burst adds the weapon's Damage value a second time as a flat modifier; with burst
			// off the field is set to 0, so RollModifier adds nothing for it.
			_burstModifier.RawValue = _selectedWeapon.Damage;
			_burstDecoration.SetDisabled ( false );
		}
		else
		{
			_burstTitle.ColoredItem.SetDisabled ( true );
			_burstModifier.RawValue = 0;
			_burstModifier.ColoredItem.SetDisabled ( true );
			_burstDecoration.SetDisabled ( true );
		}

		// The int overload is used, so dice with an index below the computed count are switched on
		// and later dice keep their current state.
		ResetDice ( dices );
		

		// check attribute
		if ( mode == AttackType.WEAPON )
		{
            Debug.Log("rolling damage from weapon: " + selectedWeapon);
			if ( selectedWeapon.rawData is com.torbelio.Traveller.DataModel.Equipment.IWeapon )
			{
                var weapon = selectedWeapon.rawData as com.torbelio.Traveller.DataModel.Equipment.IWeapon;

				if ( ( weapon.StatsModifyingDamage != null ) && weapon.StatsModifyingDamage.Any () )
				{
					// Every stat but the last adds its modifier into the arbitrary modifier, and
					// the last becomes the panel attribute that RollModifier reads; for ["Str",
					// "Dex"], Str's modifier is added now and Dex is set as the attribute.
					int lastStatIndex = weapon.StatsModifyingDamage.Count () - 1;
					for ( int j = 0; j < weapon.StatsModifyingDamage.Count (); j++ )
					{
						Attr attr = Attr.Non;

                        // Only the first three letters, lowercased, are matched; a name shorter
                        // than three characters makes Substring throw, and unmatched prefixes
                        // become Attr.Non.
                        string statPrefix = weapon.StatsModifyingDamage[j].ToLowerInvariant ().Substring ( 0, 3 );
						switch ( statPrefix )
						{
							case "str": attr = Attr.Str; break;
							case "dex": attr = Attr.Dex; break;
							case "end": attr = Attr.End; break;
							case "int": attr = Attr.Int; break;
							case "edu": attr = Attr.Edu; break;
							case "ter": attr = Attr.Ter; break;
							case "cst": attr = Attr.Cst; break;
							case "chr": attr = Attr.Chr; break;
							case "soc": attr = Attr.Soc; break;
							case "psi": attr = Attr.Psi; break;
							default: attr = Attr.Non; break;
						}

						if ( j < lastStatIndex )
						{
							_arbitraryModifier.RawValue += DataModel.Character.FindAttribute ( attr ).Modifier;
						}
						else
						{
							_attribute.Setup ( attr );
						}
					}
				}
				else
				{
					_attribute.Setup ( Attr.Non );
				}
			}
		}
		else if ( mode == AttackType.UNARMED || mode == AttackType.NATURAL )
		{
			// Unarmed and natural attacks always use Str; in WEAPON mode with rawData that isn't
			// IWeapon, the attribute is left as it was.
			_attribute.Setup ( Attr.Str );
		}

		_rollResult.RawValue = 0;

		// Check Destructive Damage
		var destructive = false;
		// A multiplier of exactly 10 counts as destructive: it shows the x10 label, changes the
		// radiation line in the traits, and changes RollModifier.
		if ( _selectedWeapon.GetWeapon().DamageMultiplier == 10 )
		{
			x10Label.gameObject.SetActive ( true );
			destructive = true;
		}
		else
		{
			x10Label.gameObject.SetActive ( false );
		}

		// Update Trait Tooltip
		SetTraits ( _selectedWeapon, destructive );
	}

	private void SetTraits ( WeaponDM selectedWeapon, bool destructive )
	{
		com.torbelio.Traveller.DataModel.Equipment.IEquipment iEquipment = selectedWeapon.rawData;

		// if it's guns:gun take traits from loaded ammo
		if (iEquipment.Id == System.Guid.Parse("418ed6a0-3f87-4f13-ba6d-e6ef63e6b90f"))
        {
			iEquipment = _selectedWeapon.LoadedAmmo().RawAmmunition;
		}
	
		var traitsText = "";


		if ( _weaponTraits == null )
		{
			// When no reference is assigned, the text is looked up by scene object name.
			_weaponTraits = GameObject.Find ( "Weapon Traits" ).GetComponent<Text> ();
		}

		if ( iEquipment != null )
		{
			// Gunsmith Rules Traits

			// AP
			if ( iEquipment.hasTrait ( "AP" ) )
			{
				traitsText += "AP:\t\t" + iEquipment.getTraitValue ( "AP" ).ToString () + "\n";
			}

			// Blast
			if ( iEquipment.hasTrait ( "Blast" ) )
			{
				traitsText += "Blast:\t" + iEquipment.getTraitValue ( "Blast" ).ToString () + "\n";
			}

			// Radiation
			if ( iEquipment.hasTrait ( "Radiation" ) )
			{
				// Destructive damage scales both the rads factor (100 instead of 20) and the
				// distance: Damage 3 gives "30m" when destructive and "3m" otherwise.
				var rads = "2D X " + ( destructive ? "100" : "20" );
				var radiationDistance = ((com.torbelio.Traveller.DataModel.Equipment.IWeapon)iEquipment).Damage * ( destructive ? 10 : 1);
				traitsText += "RAD: " + rads + "rads " + radiationDistance.ToString () + "m\n";
			}

			// Critical packages
			if ( iEquipment.hasTrait ( "Smasher" ) )
			{
				traitsText += "Smasher:\tcan't be parried\n";
			}

			if ( iEquipment.hasTrait ( "Silent" ) )
			{
				traitsText += "Silent:\tlocate by sound -6\n";
			}

			if ( iEquipment.hasTrait ( "Fire" ) )
			{
				traitsText += "Fire:\ttarget on fire (csc 7)\n";
			}

			if ( iEquipment.hasTrait ( "Stun" ) )
			{
				traitsText += "Stun:\tNo perm. damage (core 75)\n";
			}
		}
			

		// With no matching trait the text object is hidden, so stale text from an earlier weapon
		// isn't shown.
		if ( string.IsNullOrEmpty ( traitsText ) )
		{
			_weaponTraits.gameObject.SetActive ( false );
		}
		else
		{
			_weaponTraits.text = traitsText;
			_weaponTraits.gameObject.SetActive ( true );
		}
	
	}

	#endregion

	#region protected API

	/// <summary>
	/// With a boon or bane on, only the first three dice are forced on and the rest are switched
	/// off; otherwise the weapon's Damage sets how many leading dice are forced on.
	/// </summary>
	protected override void ResetDice ()
	{
		var rolling = _boonToggle != null && _baneToggle != null && ( _boonToggle.isOn || _baneToggle.isOn );

		for ( int i = 0; i < _dice.Count; i++ )
		{
			if ( rolling )
			{
				// boon/bane: 3D rolled non-negatively, others are kept or not
				_dice[i].Setup ( i < 3, null );
			}
			else
			{
				if ( _selectedWeapon != null && i < _selectedWeapon.Damage )
				{
					// other: rolled by default
					_dice[i].Setup ( true, null );
				}
				else
				{
					// extra dices are kept or not
					_dice[i].Setup ( _dice[i].IsOn, null );
				}
			}
		}
	}

	/// <summary>
	/// Same rules as the parameterless overload, but the count comes from the caller, which lets
	/// ammunition-based dice counts be used; nothing is forced on while _selectedWeapon is null.
	/// </summary>
	protected void ResetDice ( int damage )
	{
		var rolling = _boonToggle != null && _baneToggle != null && ( _boonToggle.isOn || _baneToggle.isOn );

		for ( int i = 0; i < _dice.Count; i++ )
		{
			if ( rolling )
			{
				// boon/bane: 3D rolled non-negatively, others are kept or not
				_dice[i].Setup ( i < 3, null );
			}
			else
			{
				if ( _selectedWeapon != null && i < damage )
				{
					// other: rolled by default
					_dice[i].Setup ( true, null );
				}
				else
				{
					// extra dices are kept or not
					_dice[i].Setup ( _dice[i].IsOn, null );
				}
			}
		}
	}

	protected override int RollModifier ()
	{
		// Attr.Non adds 0 without any lookup on the character.
		int statValue = Attr.Non == _attribute.Type ? 0 : DataModel.Character.FindAttribute ( _attribute.Type ).Modifier;

		// For Destructive Damage we don't add attackModifier to damage modifier
		if (_selectedWeapon.GetWeapon().DamageMultiplier == 10)
        {
			// In the destructive case, the integer shown in the attack modifier's child Text is
			// subtracted; when it matches RawValue, the attack modifier nets to 0.
			return _arbitraryModifier.RawValue
			   + _attackModifier.RawValue
			   + statValue
			   + _burstModifier.RawValue
			   - int.Parse( _attackModifier.GetComponentInChildren<Text>().text);
		}

		return _arbitraryModifier.RawValue
			   + _attackModifier.RawValue
			   + statValue
			   + _burstModifier.RawValue;
	}

	protected override void RollDice ()
	{
		base.RollDice ();

		// A roll has been made, so its result may now be applied.
		_applyBtn.SetDisabled ( false );
	}

	#endregion
}
