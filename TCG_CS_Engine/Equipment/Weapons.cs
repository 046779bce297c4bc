using System;
using System.Collections.Generic;
using System.Linq;
using com.torbelio.Traveller.utility;
using Newtonsoft.Json;

namespace com.torbelio.Traveller.DataModel.Equipment
{
    public interface IWeapon : IEquipment
    {
        /// <summary>Damage dice (3 for 3D).</summary>
        int Damage { get; }
        int DamageMultiplier { get; }
        int DamageModifier { get; }
        List<string> StatsModifyingDamage { get; }
        float Range { get; }
        List<IEquipmentOption> Options { get; }
        IWeapon Clone();
    }

    public interface IRangedWeapon : IWeapon { int RangeInMeters { get; } }

    public interface IConsumable : IEquipment
    {
        int CurrentAmount { get; set; }
        int MaxAmount { get; }
        string ConsumableType { get; }
        bool Rechargable { get; }
    }

    public interface IAmmunition : IConsumable
    {
        string DamageString { get; }
        int RangeInMeters { get; }
    }

    public interface IConsumer
    {
        IConsumable ConsumableLoaded { get; }
        bool ConsumableIsRechargable { get; }
        bool UnlimitedAmmunition { get; }
        bool Unload();
    }

    public interface IMultishotRangedWeapon : IRangedWeapon, IConsumer
    {
        int Capacity { get; }
        string ConsumableTypeAllowed { get; }
        bool Load(IConsumable consumable);
        List<IAmmunition> GenerateAmmunition();
        bool Fire();
    }

    public interface IAutomaticWeapon : IMultishotRangedWeapon { int AutoRating { get; } }

    /// <summary>A weapon; damage is dice x multiplier + modifier, options can change it.</summary>
    public class Weapon : UpgradableEquipment, IWeapon
    {
        public int Damage { get; set; }
        public int DamageMultiplier { get; set; } = 1;
        public int BaseDamageModifier { get; set; }
        [JsonIgnore] public virtual int DamageModifier => BaseDamageModifier + Options.OfType<WeaponOption>().Sum(o => o.DamageModifier);
        public List<string> StatsModifyingDamage { get; set; } = new List<string>();
        public float Range { get; set; }
        public IWeapon Clone() => Extensions.Clone<IWeapon>(this);
    }

    /// <summary>A weapon fed from a consumable (magazine, power pack) of a ConsumableTypeAllowed type.</summary>
    public class Consumer : Weapon, IConsumer
    {
        public bool UnlimitedAmmunition { get; set; }
        public string ConsumableTypeAllowed { get; set; }
        public IConsumable ConsumableLoaded { get; set; }
        [JsonIgnore] public bool ConsumableIsRechargable => ConsumableLoaded != null && ConsumableLoaded.Rechargable;
        [JsonIgnore] public override int DamageModifier => base.DamageModifier + (ConsumableLoaded is Ammunition a ? a.DamageModifier : 0);

        /// <summary>Loads a compatible consumable when nothing is loaded.</summary>
        public bool Load(IConsumable consumable)
        {
            if (consumable == null || ConsumableLoaded != null) return false;
            if (!Utility.anyCommaSeperatedMatches(ConsumableTypeAllowed, consumable.ConsumableType)) return false;
            ConsumableLoaded = consumable;
            return true;
        }

        public bool Unload()
        {
            if (ConsumableLoaded == null) return false;
            ConsumableLoaded = null;
            return true;
        }

        /// <summary>Uses rounds from the load; false when empty (always true with unlimited ammunition).</summary>
        protected bool Use(int rounds)
        {
            if (UnlimitedAmmunition) return true;
            if (ConsumableLoaded == null || ConsumableLoaded.CurrentAmount < 1) return false;
            ConsumableLoaded.CurrentAmount = Math.Max(0, ConsumableLoaded.CurrentAmount - rounds);
            return true;
        }
    }

    public class RangedWeapon : Consumer, IRangedWeapon
    {
        public int BaseRangeInMeters { get; set; }
        [JsonIgnore] public virtual int RangeInMeters => BaseRangeInMeters * (100 + Options.OfType<WeaponOption>().Sum(o => o.RangeModifierPercent)) / 100;
    }

    public class MultishotRangedWeapon : RangedWeapon, IMultishotRangedWeapon
    {
        public int Capacity { get; set; }
        private IAmmunition Ammo => ConsumableLoaded as IAmmunition;
        [JsonIgnore] public override int RangeInMeters => Ammo != null && Ammo.RangeInMeters > 0 ? Ammo.RangeInMeters : base.RangeInMeters;

        /// <summary>Full loads of every ammunition in the content that fits this weapon.</summary>
        public List<IAmmunition> GenerateAmmunition() => Utility.GenerateAmmunition(this);

        /// <summary>One shot: uses one round; false when empty.</summary>
        public bool Fire() => Use(1);
    }

    /// <summary>A magazine-fed weapon mounted on other gear as an option (an underbarrel gun); its price is its cost.</summary>
    public class MountedMultishotWeapon : MultishotRangedWeapon, IEquipmentOption
    {
        public List<string> UpgradeCategories { get; set; } = new List<string>();
        public int CalculatePrice(IUpgradable host) => Cost;
        IEquipmentOption IEquipmentOption.Clone() => Extensions.Clone<IEquipmentOption>(this);
    }

    public class AutomaticWeapon : MultishotRangedWeapon, IAutomaticWeapon
    {
        public int AutoRating { get; set; }
        /// <summary>A burst uses AutoRating rounds.</summary>
        public bool FireBurst() => Use(AutoRating);
        /// <summary>Full auto uses three times AutoRating rounds.</summary>
        public bool FireAuto() => Use(AutoRating * 3);
    }

    /// <summary>A weapon used up when used, e.g. a grenade; several make one stack.</summary>
    public class ConsumableWeapon : Weapon, IConsumable
    {
        public int CurrentAmount { get; set; } = 1;
        public int MaxAmount { get; set; } = 1;
        public string ConsumableType { get; set; }
        public bool Rechargable { get; set; }
    }

    public class Grenade : ConsumableWeapon
    {
        public int BlastRadius { get; set; }
    }

    /// <summary>Rounds, a magazine or a power pack.</summary>
    public class Ammunition : Equipment, IAmmunition
    {
        public int CurrentAmount { get; set; }
        public int MaxAmount { get; set; }
        /// <summary>Comma-separated: the type a weapon's ConsumableTypeAllowed names, and the Ids of the weapons it feeds.</summary>
        public string ConsumableType { get; set; }
        public bool Rechargable { get; set; }
        /// <summary>Damage dice of the round; 0 means the weapon's.</summary>
        public int DamageDice { get; set; }
        public int DamageModifier { get; set; }
        public int RangeInMeters { get; set; }
        [JsonIgnore] public string DamageString => (DamageDice > 0 ? DamageDice + "D" : "") + (DamageModifier != 0 ? DamageModifier.ToString("+0;-0") : DamageDice > 0 ? "" : "+0");
    }

    /// <summary>A weapon mounted on other gear as an option.</summary>
    public class UpgradeWeapon : FixedPriceEquipmentOption, IWeapon
    {
        public UpgradeWeapon() { }
        public UpgradeWeapon(IWeapon weapon, FixedPriceEquipmentOption price) : base(weapon)
        {
            Cost = price != null ? price.Cost : weapon.Cost;
            Damage = weapon.Damage; DamageMultiplier = weapon.DamageMultiplier; DamageModifier = weapon.DamageModifier;
            StatsModifyingDamage = new List<string>(weapon.StatsModifyingDamage ?? new List<string>());
            Range = weapon.Range;
            if (weapon is IRangedWeapon r) RangeInMeters = r.RangeInMeters;
        }
        public int Damage { get; set; }
        public int DamageMultiplier { get; set; } = 1;
        public int DamageModifier { get; set; }
        public List<string> StatsModifyingDamage { get; set; } = new List<string>();
        public float Range { get; set; }
        public int RangeInMeters { get; set; }
        [JsonIgnore] public List<IEquipmentOption> Options => new List<IEquipmentOption>();
        public new IWeapon Clone() => Extensions.Clone<IWeapon>(this);
    }
}
