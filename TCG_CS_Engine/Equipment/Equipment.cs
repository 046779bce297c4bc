/*
 * Defines the gear data model. Equipment holds an item's stats and keeps its traits as one
 * comma-separated string that is parsed on each query. Its TaskModifiers and AttributeBonuses are
 * summed by name into task and attribute bonuses. UpgradableEquipment keeps a private list of
 * fitted options. AddOption checks for null, self and duplicates, then category overlap, then the
 * Fits hook, in that order. Attribute bonuses add the host's own value to those of its fitted
 * options.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.torbelio.Traveller.utility;
using Newtonsoft.Json;

namespace com.torbelio.Traveller.DataModel.Equipment
{
    public interface ICustomDescribable
    {
        string OriginalName { get; }
    }

    /// <summary>
    /// A piece of gear. Id names the catalogue entry; InstanceID tells carried copies apart
    /// (empty on catalogue entries).
    /// </summary>
    public interface IEquipment : IAsset, ICustomDescribable
    {
        Guid InstanceID { get; set; }
        double Weight { get; }
        int Cost { get; }
        int TechLevel { get; }
        string Skill { get; }
        string SubSkill { get; }
        string Traits { get; }
        List<string> Categories { get; }
        string PrimaryAttribute { get; }
        bool hasTrait(string trait);
        int getTraitValue(string trait);
        int BonusProvided(string skillName, int difficulty, int skillLevel, Attribute attribute);
        bool hasRequiredSkill();
        string getRequiredSkill();
        int getRequiredSkillLevel();
    }

    /// <summary>A bonus the item gives to a task: a skill or attribute name.</summary>
    public class TaskModifier
    {
        public string Task { get; set; }
        public int Modifier { get; set; }
    }

    public class Equipment : AssetBase, IEquipment
    {
        public Equipment() { }
        /// <summary>
        /// Sets both names, so OriginalName stays the catalogue name even if Name is changed later.
        /// </summary>
        public Equipment(string name) { Name = name; OriginalName = name; }

        public Guid InstanceID { get; set; }
        private string _originalName;
        /// <summary>The catalogue name, kept when Name is changed (e.g. "(Admin) Expert").</summary>
        public string OriginalName { get => _originalName ?? Name; set => _originalName = value; }
        public override string Name
        {
            get => base.Name;
            // Captures the previous name only on the first real rename. The first assignment from
            // null captures nothing. For example, Name "Expert" then "(Admin) Expert" stores
            // "Expert", and later renames keep it.
            set { if (_originalName == null && base.Name != null && base.Name != value) _originalName = base.Name; base.Name = value; }
        }
        public double Weight { get; set; }
        public int Cost { get; set; }
        public int TechLevel { get; set; }
        public string Skill { get; set; } = "";
        public string SubSkill { get; set; } = "";
        public string Traits { get; set; } = string.Empty;
        public List<string> Categories { get; set; } = new List<string>();
        public string PrimaryAttribute { get; set; }
        public string RequiredSkill { get; set; }
        public int RequiredSkillLevel { get; set; }
        public List<TaskModifier> TaskModifiers { get; set; } = new List<TaskModifier>();
        /// <summary>Bonus per attribute name while worn (e.g. powered armour's Str).</summary>
        public Dictionary<string, int> AttributeBonuses { get; set; } = new Dictionary<string, int>();

        public void AddTaskToModify(string task, int modifier) { TaskModifiers.Add(new TaskModifier { Task = task, Modifier = modifier }); }

        /// <summary>
        /// A null Traits gives an empty sequence. Blank entries from ",," or trailing commas are
        /// dropped, and each entry is trimmed.
        /// </summary>
        private IEnumerable<string> TraitList() => (Traits ?? string.Empty).Split(',').Select(t => t.Trim()).Where(t => t.Length > 0);

        /// <summary>True when a trait of that name is listed, with or without a value ("Auto 3").</summary>
        public bool hasTrait(string trait) => TraitList().Any(t => Matches(t, trait));

        /// <summary>The number after the trait (Auto 3 gives 3); 1 when listed without one, 0 when absent.</summary>
        public int getTraitValue(string trait)
        {
            var t = TraitList().FirstOrDefault(x => Matches(x, trait));
            if (t == null) return 0;
            // Cuts the trimmed trait name off the front, then spaces and parentheses. "Auto (3)"
            // for "auto" leaves "3", giving 3. A bare "Auto" leaves "", which fails to parse and
            // gives 1. A null trait never reaches here because Matches rejects it.
            var rest = t.Substring(trait.Trim().Length).Trim().TrimStart('(').TrimEnd(')');
            return int.TryParse(rest, out int v) ? v : 1;
        }

        private static bool Matches(string listed, string trait)
        {
            trait = (trait ?? string.Empty).Trim();
            // A blank or null trait never matches. The prefix test ignores case.
            if (trait.Length == 0 || !listed.StartsWith(trait, StringComparison.OrdinalIgnoreCase)) return false;
            if (listed.Length == trait.Length) return true;
            char next = listed[trait.Length];
            // The character after the prefix must be a space, '(' or digit. So "AP3" and "AP (3)"
            // match "AP", but "Automatic" does not match "Auto".
            return next == ' ' || next == '(' || char.IsDigit(next);
        }

        /// <summary>Sum of the item's own modifiers for that skill or attribute (or "any").</summary>
        public virtual int BonusProvided(string skillName, int difficulty, int skillLevel, Attribute attribute)
        {
            // Each modifier is counted at most once, even if its Task matches the skill, the
            // attribute and "any" together. The attribute is only tested when it is non-null.
            // Nothing matching gives 0.
            return TaskModifiers.Where(m => Utility.SameName(m.Task, skillName) || (attribute != null && Utility.SameName(m.Task, attribute.Name))
                                            || Utility.SameName(m.Task, "any")).Sum(m => m.Modifier);
        }

        public bool hasRequiredSkill() => !string.IsNullOrEmpty(RequiredSkill);
        public string getRequiredSkill() => RequiredSkill;
        public int getRequiredSkillLevel() => RequiredSkillLevel;

        public virtual int AttributeBonus(string attribute)
        {
            // Keys are compared with Utility.SameName, and the first matching key wins. An
            // attribute with no entry gives 0.
            foreach (var kv in AttributeBonuses)
                if (Utility.SameName(kv.Key, attribute)) return kv.Value;
            return 0;
        }
    }

    public interface IEquipmentOption : IEquipment
    {
        List<string> UpgradeCategories { get; set; }
        int CalculatePrice(IUpgradable host);
        IEquipmentOption Clone();
    }

    public interface IUpgradable : IEquipment
    {
        List<IEquipmentOption> Options { get; }
        List<string> AllowedUpgradeCategories { get; }
        List<IWeapon> WeaponSubcomponents { get; }
        List<IComputer> ComputerSubcomponents { get; }
        bool AddOption(IEquipmentOption option);
        bool RemoveOption(IEquipmentOption option);
    }

    /// <summary>An add-on fitted to upgradable gear; its price is its cost.</summary>
    public class EquipmentOption : Equipment, IEquipmentOption
    {
        public List<string> UpgradeCategories { get; set; } = new List<string>();
        public virtual int CalculatePrice(IUpgradable host) => Cost;
        public IEquipmentOption Clone() => Extensions.Clone<IEquipmentOption>(this);
    }

    /// <summary>Any item turned into an option at a fixed price.</summary>
    public class FixedPriceEquipmentOption : EquipmentOption
    {
        public FixedPriceEquipmentOption() { }
        public FixedPriceEquipmentOption(IEquipment item)
        {
            // Name is assigned before OriginalName, so the explicit OriginalName assignment
            // replaces anything the Name setter captured. TaskModifiers, AttributeBonuses and the
            // required skill are not copied.
            Id = item.Id; Name = item.Name; OriginalName = item.OriginalName; Description = item.Description;
            Weight = item.Weight; Cost = item.Cost; TechLevel = item.TechLevel; Skill = item.Skill; SubSkill = item.SubSkill;
            Traits = item.Traits; Categories = new List<string>(item.Categories); PrimaryAttribute = item.PrimaryAttribute;
            // Lists are rebuilt, so later edits to the source's lists do not reach this option.
            // UpgradeCategories is copied only when the source is itself an option.
            if (item is IEquipmentOption o) UpgradeCategories = new List<string>(o.UpgradeCategories);
        }
    }

    public class WeaponOption : EquipmentOption
    {
        public int DamageModifier { get; set; }
        public int RangeModifierPercent { get; set; }
    }
    public class ComputerOption : EquipmentOption
    {
        public int RatingBonus { get; set; }
    }
    public enum AugmentationType { CharacteristicAugmentation, SkillAugmentation, ArmourAugmentation, Other }
    public interface IAugmentation : IEquipment
    {
        List<AugmentationType> AugmentationTypes { get; }
    }
    public class Augmentation : Equipment, IAugmentation
    {
        public List<AugmentationType> AugmentationTypes { get; set; } = new List<AugmentationType>();
    }
    /// <summary>An augmentation carrying a skill, chosen when it is first equipped.</summary>
    public class SkillAugmentation : Augmentation, IEmbeddedSkill
    {
        public string EmbeddedSkillName { get; set; }
        public int EmbeddedSkillLevel { get; set; }
    }
    public class WeaponAugment : WeaponOption { }
    public class ComputerAugment : ComputerOption { }

    /// <summary>Gear that takes options; options must share an upgrade category with it.</summary>
    public class UpgradableEquipment : Equipment, IUpgradable
    {
        private List<IEquipmentOption> _options = new List<IEquipmentOption>();
        /// <summary>A copy of the fitted options: AddOption and RemoveOption change them, what a caller does to the list does not.</summary>
        public List<IEquipmentOption> Options { get => new List<IEquipmentOption>(_options); set => _options = value; }
        public List<string> AllowedUpgradeCategories { get; set; } = new List<string>();
        /// <summary>
        /// Recomputed from the options on each read, and left out of JSON output.
        /// </summary>
        [JsonIgnore] public List<IWeapon> WeaponSubcomponents => Options.OfType<IWeapon>().ToList();
        [JsonIgnore] public List<IComputer> ComputerSubcomponents => Options.OfType<IComputer>().ToList();

        /// <summary>False when the option is already fitted, of the wrong category, or does not fit.</summary>
        public virtual bool AddOption(IEquipmentOption option)
        {
            // Duplicates are the same object or the same InstanceID and Id pair. Two copies of one
            // catalogue entry that both have an empty InstanceID therefore count as duplicates,
            // and only the first is accepted.
            if (option == null || ReferenceEquals(option, this) || Options.Any(o => ReferenceEquals(o, option) || (o.InstanceID == option.InstanceID && o.Id == option.Id))) return false;
            // When the host lists no allowed categories, or the list is null, any option passes
            // this step.
            if (AllowedUpgradeCategories != null && AllowedUpgradeCategories.Count > 0 && !Utility.anyCommaSeperatedMatches(AllowedUpgradeCategories, option.UpgradeCategories)) return false;
            if (!Fits(option)) return false;
            _options.Add(option);
            return true;
        }

        /// <summary>
        /// Hook run after the category check. BattleDress overrides it to reject modules needing
        /// more slots than remain.
        /// </summary>
        protected virtual bool Fits(IEquipmentOption option) => true;

        public virtual bool RemoveOption(IEquipmentOption option)
        {
            if (option == null) return false;
            // Looks for the same object first. Only if none is found does it fall back to the
            // InstanceID and Id pair.
            int i = Options.FindIndex(o => ReferenceEquals(o, option));
            if (i < 0) i = Options.FindIndex(o => o.InstanceID == option.InstanceID && o.Id == option.Id);
            if (i < 0) return false;
            // The index found in the copy is valid for _options because the copy keeps the same
            // order.
            _options.RemoveAt(i);
            return true;
        }

        /// <summary>
        /// Adds the bonus of each option that is an Equipment. An upgradable option applies this
        /// override as well, so its own options count too. For example, a suit with Str 2 and a
        /// module with Str 1 gives 3.
        /// </summary>
        public override int AttributeBonus(string attribute) => base.AttributeBonus(attribute) + Options.OfType<Equipment>().Sum(o => o.AttributeBonus(attribute));
    }
}
