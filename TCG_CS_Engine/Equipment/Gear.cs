using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace com.torbelio.Traveller.DataModel.Equipment
{
    public class Armor : UpgradableEquipment
    {
        public int ProtectionKinetic { get; set; }
        /// <summary>Protection against lasers and other energy; 0 means the kinetic value.</summary>
        public int ProtectionLaser { get; set; }
        public int ProtectionRadiation { get; set; }

        public int ProtectionAgainst(DamageType type)
        {
            switch (type)
            {
                case DamageType.Energy:
                case DamageType.Laser: return ProtectionLaser > 0 ? ProtectionLaser : ProtectionKinetic;
                default: return ProtectionKinetic;
            }
        }
    }

    public class PoweredArmor : Armor { }

    /// <summary>Powered armour with slots for modules and mounted weapons.</summary>
    public class BattleDress : PoweredArmor
    {
        public int TotalSlots { get; set; }
        [JsonIgnore] public int AvailableSlots => TotalSlots - Options.OfType<BattleDressMod>().Sum(m => m.Slots);
        /// <summary>The suit's bonus to an attribute (e.g. "str"), modules included.</summary>
        public int statBonus(string attribute) => AttributeBonus(attribute);
        protected override bool Fits(IEquipmentOption option) => !(option is BattleDressMod m) || m.Slots <= AvailableSlots;
    }

    /// <summary>A battle dress module taking Slots slots.</summary>
    public class BattleDressMod : EquipmentOption
    {
        public int Slots { get; set; } = 1;
    }

    /// <summary>A battle dress module that is a weapon.</summary>
    public class BattleDressWeapon : BattleDressMod, IWeapon
    {
        public int Damage { get; set; }
        public int DamageMultiplier { get; set; } = 1;
        public int DamageModifier { get; set; }
        public List<string> StatsModifyingDamage { get; set; } = new List<string>();
        public float Range { get; set; }
        [JsonIgnore] public List<IEquipmentOption> Options => new List<IEquipmentOption>();
        public new IWeapon Clone() => Extensions.Clone<IWeapon>(this);
    }

    public interface IEmbeddedSkill
    {
        string EmbeddedSkillName { get; set; }
        int EmbeddedSkillLevel { get; set; }
    }

    public interface IComputer : IUpgradable
    {
        int Rating { get; }
        int AvailableRating { get; }
        List<Software> RunningSoftware { get; }
        bool LoadSoftware(Software software);
        bool UnloadSoftware(Software software);
        int MaxRunnableRating(Software software);
    }

    /// <summary>A program; it runs at CurrentRating (up to MaxRating), using that much bandwidth.</summary>
    public class Software : EquipmentOption
    {
        public int MaxRating { get; set; }
        public int CurrentRating { get; set; }
        [JsonIgnore] public int Rating => CurrentRating;
        public new Software Clone() => Extensions.Clone<Software>(this);
    }

    /// <summary>Expert software: lends a skill at a level.</summary>
    public class ExpertSoftware : Software, IEmbeddedSkill
    {
        public string EmbeddedSkillName { get; set; }
        public int EmbeddedSkillLevel { get; set; }

        /// <summary>Lends the embedded skill at its level (else rating - 1): the gap to the user's level (untrained: -3).</summary>
        public override int BonusProvided(string skillName, int difficulty, int skillLevel, Attribute attribute)
        {
            int own = base.BonusProvided(skillName, difficulty, skillLevel, attribute);
            if (string.IsNullOrEmpty(EmbeddedSkillName) || !utility.Utility.SameName(EmbeddedSkillName, skillName)) return own;
            int lent = EmbeddedSkillLevel > 0 ? EmbeddedSkillLevel : System.Math.Max(0, CurrentRating - 1);
            return own + System.Math.Max(0, lent - (skillLevel < 0 ? -3 : skillLevel));
        }
    }

    /// <summary>Computer hardware that runs the program it is specialised for RatingBonus ratings for free.</summary>
    public class SpecializedComputer : ComputerOption
    {
        public Software SpecializedFor { get; set; }
    }

    public class Computer : UpgradableEquipment, IComputer
    {
        public int BaseRating { get; set; }
        [JsonIgnore] public int Rating => BaseRating + Options.OfType<ComputerOption>().Where(o => !(o is SpecializedComputer)).Sum(o => o.RatingBonus);
        public List<Software> RunningSoftware { get; set; } = new List<Software>();

        private int FreeFor(Software s) => Options.OfType<SpecializedComputer>()
            .Where(o => o.SpecializedFor != null && (o.SpecializedFor.Id == s.Id || utility.Utility.SameName(o.SpecializedFor.OriginalName, s.OriginalName)))
            .Sum(o => o.RatingBonus);

        private int Used(Software s) => System.Math.Max(0, s.CurrentRating - FreeFor(s));

        [JsonIgnore] public int AvailableRating => Rating - RunningSoftware.Sum(Used);

        /// <summary>The highest rating the program could run at with the bandwidth left.</summary>
        public int MaxRunnableRating(Software software)
        {
            int left = AvailableRating + (RunningSoftware.Contains(software) ? Used(software) : 0) + FreeFor(software);
            return System.Math.Max(0, System.Math.Min(software.MaxRating, left));
        }

        public bool LoadSoftware(Software software)
        {
            if (software == null || RunningSoftware.Contains(software)) return false;
            software.CurrentRating = System.Math.Min(software.CurrentRating, MaxRunnableRating(software));
            RunningSoftware.Add(software);
            return true;
        }

        public bool UnloadSoftware(Software software) => software != null && RunningSoftware.Remove(software);
    }
}
