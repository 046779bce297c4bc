/*
 * Wraps a weapon from the equipment data model and answers most questions by testing which weapon
 * classes or interfaces the raw object implements. The ammo methods work only on multishot ranged
 * weapons: they list loadable ammunition, load, fire and report what is loaded. CheckAmmo measures
 * a candidate ammunition by loading it into the weapon itself, then unloads it and reloads the
 * ammunition that was there before. The static helpers log or test weapon kinds for any equipment.
 */
using System.Collections.Generic;
using com.torbelio.Traveller.DataModel;
using com.torbelio.Traveller.DataModel.Equipment;
using UnityEngine;

public class WeaponDM : EquipmentDM
{
    #region Data

    #region Modes
    public bool IsAutomatic { get { return RawWeapon is IAutomaticWeapon; } }
    /// <summary>
    /// This and RoundsPerBurst both return AutoRating, and give 0 for non-automatic weapons.
    /// </summary>
    public int AttacksInAutoMode { get { return RawWeapon is IAutomaticWeapon ? (RawWeapon as IAutomaticWeapon).AutoRating : 0; } }
    public int RoundsPerBurst { get { return IsAutomatic ? (RawWeapon as IAutomaticWeapon).AutoRating : 0; } }
    #endregion

    #region Damage
    public int Damage { get { return RawWeapon.Damage; } }
    public string DamageWithModifier
    {
        get
        {
            // Both values zero gives an empty string. Otherwise the text is the dice count plus
            // "D", with the signed modifier appended only when it is non-zero; damage 2 with
            // modifier 0 gives "2D".
            if (RawWeapon.Damage == 0 && RawWeapon.DamageModifier == 0) return string.Empty;

            var text = RawWeapon.Damage.ToString() + "D";
            if (RawWeapon.DamageModifier != 0)
            {
                text += X_General.ToSignedString(RawWeapon.DamageModifier);
            }
            return text;
        }
    }
    #endregion

    #region Range
    /// <summary>
    /// Ranged weapons report RangeInMeters; other weapons have Range truncated to int.
    /// </summary>
    public int RangeMeters { get { return RawWeapon is IRangedWeapon ? (RawWeapon as IRangedWeapon).RangeInMeters : (int)RawWeapon.Range; } }
    #endregion

    #region Ammo
    /// <summary>
    /// Tests the concrete MultishotRangedWeapon class, while AmmoCategoryName and the ammo methods
    /// test the IMultishotRangedWeapon interface.
    /// </summary>
    public int AmmoCapacity { get { return RawWeapon is MultishotRangedWeapon ? (RawWeapon as MultishotRangedWeapon).Capacity : 0; } }
    public int AmmoLeft
    {
        get
        {
            AmmoDM ammo = LoadedAmmo();
            return (ammo == null) ? 0 : ammo.CurrentAmount;
        }
    }
    public string AmmoCategoryName { get { return RawWeapon is IMultishotRangedWeapon ? (RawWeapon as IMultishotRangedWeapon).ConsumableTypeAllowed : ""; } }
    #endregion

    #region Decoration
    public bool IsOption
    {
        get
        {
            Debug.LogError("WeaponOptionDM not implemented");
            return false;
        }
    }

    /// <summary>
    /// Uses the sub-skill, or the main skill when the sub-skill is null or empty.
    /// </summary>
    public string SkillName { get { return string.IsNullOrEmpty(RawWeapon.SubSkill) ? RawWeapon.Skill : RawWeapon.SubSkill; } }
    #endregion
    #endregion data

    /// <summary>
    /// A null result means the wrapped equipment is not an IWeapon.
    /// </summary>
    private IWeapon RawWeapon { get { return rawData as IWeapon; } }


    public WeaponDM(IWeapon original) : base(original) { }

    #region Ammo

    /// <summary>
    /// Wraps each generated ammunition after resetting its InstanceID to Guid.Empty; a weapon that
    /// is not multishot gets an empty list.
    /// </summary>
    public List<AmmoDM> AmmoAllowed()
    {
        var ret = new List<AmmoDM>();

        if (RawWeapon is IMultishotRangedWeapon)
        {
            var iwep = RawWeapon as IMultishotRangedWeapon;
            var ammo = com.torbelio.Traveller.utility.Utility.GenerateAmmunition(iwep);
            foreach (var a in ammo)
            {
                a.InstanceID = System.Guid.Empty;
                ret.Add(new AmmoDM(a));
            }
        }
        Debug.Log("We can load: " + ret.Count);
        return ret;
    }

    public bool IsCompatible(AmmoDM ammunition)
    {
        var weapon = RawWeapon as IMultishotRangedWeapon;
        if (weapon == null) return false;

        return com.torbelio.Traveller.utility.Utility.anyCommaSeperatedMatches(weapon.ConsumableTypeAllowed, ammunition.RawAmmunition.ConsumableType);
    }

    public bool LoadAmmo(AmmoDM ammunition)
    {
        var weapon = RawWeapon as IMultishotRangedWeapon;
        if (weapon == null)
        {
            Debug.LogWarning("can't load ammo to weapon which isn't IMultishotRangedWeapon");
            return false;
        }
        // With ammo already loaded, the call only unloads and returns that result, so loading the
        // given ammunition needs a second call.
        if (weapon.ConsumableLoaded != null)
        {
            return weapon.Unload();
        }
        bool ret = (RawWeapon as IMultishotRangedWeapon).Load(ammunition.RawAmmunition);
        if (!ret)
        {
            var rawAmmo = ammunition.RawAmmunition;
            Debug.LogFormat("GUN: allowable: {0}, id: {1}, instanceId: {2}, loaded: {3}", weapon.ConsumableTypeAllowed, weapon.Id, weapon.InstanceID, weapon.ConsumableLoaded != null);
            Debug.LogFormat("AMMO: type: {0}, id: {1}, instanceId: {2}", rawAmmo.ConsumableType, rawAmmo.Id, rawAmmo.InstanceID);
        }
        return ret;
    }

    /// <summary>
    /// Creates a new AmmoDM around the loaded consumable on every call; returns null when nothing
    /// is loaded or the weapon is not multishot.
    /// </summary>
    public AmmoDM LoadedAmmo()
    {
        if (RawWeapon is IMultishotRangedWeapon)
        {
            var ammo = (RawWeapon as IMultishotRangedWeapon).ConsumableLoaded;
            return (ammo == null) ? null : new AmmoDM(ammo as IAmmunition);
        }
        return null;
    }

    public void UseAmmo(AttackMode whatAttack)
    {
        AmmoDM ammo = LoadedAmmo();
        Debug.Log("use ammo called on: [" + Name + "], initial ammo amount = " + (ammo == null ? -1 : ammo.CurrentAmount));

        if (RawWeapon is MultishotRangedWeapon)
        {
            // A single shot works for any MultishotRangedWeapon. Other modes need an
            // AutomaticWeapon: AUTO fires automatic fire and every other mode fires a burst.
            if (whatAttack == AttackMode.SINGLE)
            {
                (RawWeapon as MultishotRangedWeapon).Fire();
            }
            else
                if (RawWeapon is AutomaticWeapon) //generally all automatic should be multishot ranged weapons
            {
                var aw = RawWeapon as AutomaticWeapon;
                if (whatAttack == AttackMode.AUTO)
                {
                    aw.FireAuto();
                }
                else
                {
                    aw.FireBurst();
                }
            }
            else
            {
                Debug.LogError("non automatic weapons can't shoot in burst or auto mode");
            }
            Debug.Log("after using ammo amount = " + (ammo == null ? -1 : ammo.CurrentAmount));
            Debug.LogWarning("call to save new character state, or his equipment state");            
            return;
        }
        Debug.LogWarning("can't use ammo on Weapon which is NOT IMultishotRangedWeapon, weaponType = " + GetType());
    }
    #endregion

    #region Static Utils
    /// <summary>
    /// Checks each weapon class and interface separately, so one item can report several.
    /// </summary>
    public static void LogWhatItIs(IEquipment equipment)
    {
        string output = ("Equipment: " + equipment.Name + " is: ");

        if (equipment is Weapon) output += ("Weapon, ");
        if (equipment is RangedWeapon) output += ("RangedWeapon, ");
        if (equipment is AutomaticWeapon) output += ("AutomaticWeapon, ");
        if (equipment is MultishotRangedWeapon) output += ("MultishotRangedWeapon, ");
        if (equipment is IRangedWeapon) output += ("IRangedWeapon, ");
        if (equipment is IMultishotRangedWeapon) output += ("IMultishotRangedWeapon, ");
        if (equipment is IAutomaticWeapon) output += ("IAutomaticWeapon, ");

        Debug.Log(output);
    }

    /// <summary>
    /// True when the equipment implements any of the ranged, multishot or automatic weapon
    /// interfaces.
    /// </summary>
    public static bool IsIntersting(IEquipment stuff)
    {
        if (stuff is IRangedWeapon) return true;
        if (stuff is IMultishotRangedWeapon) return true;
        if (stuff is IAutomaticWeapon) return true;

        return false;
    }

    public static void LogWhatItIs(EquipmentDM stuff)
    {
        if (!(stuff is WeaponDM))
        {
            Debug.Log(stuff.Name + " is not a weapon");
            return;
        }
        LogWhatItIs((stuff as WeaponDM).RawWeapon);
    }
    #endregion

    public void LogWhatItIs()
    {
        WeaponDM.LogWhatItIs(RawWeapon);
    }

    /// <summary>
    /// Per-round figures that CheckAmmo fills in to describe how one ammunition changes this
    /// weapon.
    /// </summary>
    public class AmmoDetails
    {
        public int techLevel;
        public int rangeMod;
        public int cost;
        public string damageMod = "";
        public string traits = "";
        public string blastDmg = "";
        public AmmoDetails() { }
    }

    /// <summary>
    /// Returns null for null or incompatible ammunition, or for a weapon that is not multishot.
    /// </summary>
    public AmmoDetails CheckAmmo(AmmoDM ammunition)
    {
        if (ammunition == null)
        {
            Debug.LogError("can't check null ammunition...");
            return null;
        }
        if (!ammunition.IsCompatible(this)) return null;

        var weapon = RawWeapon as IMultishotRangedWeapon;
        if (weapon == null)
        {
            Log.Error("ammunition should not be compatible with weapon which is not IMultishotRangedWeapon!");
            return null;
        }

        // The current ammunition is remembered and unloaded so that the candidate can be measured,
        // and it is reloaded at the end.
        IAmmunition loaded = weapon.ConsumableLoaded as IAmmunition;
        weapon.Unload();

        AmmoDetails result = new AmmoDetails();
        result.techLevel = ammunition.TechLevel;

        if (ammunition.MaxAmmount == 0)
        {
            Debug.Log("HOW, what that mean, is that impossible harry potter ammunition where you can't have more than 0?");
        }

        // Integer division gives the cost per round: cost 100 over 30 rounds gives 3, and a
        // capacity of 0 gives 0 instead of dividing.
        result.cost = (ammunition.MaxAmmount == 0) ? 0 : ammunition.Cost / ammunition.MaxAmmount;
        int before = weapon.RangeInMeters;
        var beforeMod = weapon.DamageModifier;
        weapon.Load(ammunition.RawAmmunition);
        // Range change as a rounded percentage: 100 m before and 150 m after gives 50, 100 m to 75
        // m gives -25, and a base range of 0 gives 0.
        result.rangeMod = (before == 0) ? 0 : Mathf.RoundToInt((float)(weapon.RangeInMeters - before) / before * 100);

        var modChange = weapon.DamageModifier - beforeMod;
        // Empty when the ammunition leaves the damage modifier unchanged; otherwise the signed
        // change.
        result.damageMod = (modChange == 0) ? "" : X_General.ToSignedString(modChange);
        result.blastDmg = "";
        result.traits = ammunition.Traits;

        weapon.Unload();
        if (loaded != null)
        {
            weapon.Load(loaded);
        }
        return result;

    }
}
