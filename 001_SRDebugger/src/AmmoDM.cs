/*
 * Wraps an IAmmunition record held by the equipment base class and presents its amounts, damage,
 * range and traits as strings for display. Every read and write goes straight to the wrapped
 * record, so no state is kept here.
 */
using com.torbelio.Traveller.DataModel.Equipment;
using System;
using System.Collections.Generic;
using System.Linq;

public class AmmoDM : EquipmentDM
{
    public IAmmunition RawAmmunition { get { return rawData as IAmmunition; } }

    public int CurrentAmount { get { return RawAmmunition.CurrentAmount; } }

    public int MaxAmmount { get { return RawAmmunition.MaxAmount; } }

    /// <summary>
    /// Splits on commas without trimming, so "Slug, Laser" yields "Slug" and " Laser", with the
    /// leading space kept.
    /// </summary>
    public List<string> Type { get { return RawAmmunition.ConsumableType.Split(',').ToList(); } }

    public string DescribeDamage()
    {
        return RawAmmunition.DamageString;
    }

    public string DescribeRange()
    {
        return RawAmmunition.RangeInMeters.ToString() + "m.";
    }

    public bool IsRechargable { get { return RawAmmunition.Rechargable; } }

    public void SetCurrentAmount(int atValue)
    {
        RawAmmunition.CurrentAmount = atValue;
    }


    public AmmoDM(IAmmunition data) : base(data)
    {
    }

    public override string StatsDescription()
    {
        return CurrentAmount.ToString() + " / "+ RawAmmunition.MaxAmount.ToString() +" dmg: " + RawAmmunition.DamageString + 
            ", rng: " + RawAmmunition.RangeInMeters.ToString() + ", " + RawAmmunition.Traits;
    }

    /// <summary>
    /// The compatibility rule lives in the weapon model; this only reverses the call direction.
    /// </summary>
    public bool IsCompatible(WeaponDM withWeapon)
    {
        return withWeapon.IsCompatible(this);
    }
}
