using System;
using System.Collections.Generic;
using System.Linq;
using com.torbelio.Traveller.DataModel.Equipment;
using Newtonsoft.Json;
using Gear = com.torbelio.Traveller.DataModel.Equipment.Equipment;

namespace com.torbelio.Traveller.DataModel
{
    /// <summary>The avatar choices; null means "follow race/career/gender".</summary>
    public class CharacterAvatar
    {
        public string CustomRace { get; set; }
        public string CustomCareer { get; set; }
        public string CustomGender { get; set; }
        public string BodyType { get; set; }
    }

    /// <summary>A player character, stored as JSON among the user's assets.</summary>
    public class Character : AssetBase
    {
        public int Age { get; set; } = 18;
        public Gender Gender { get; set; } = new Gender { name = "Male" };
        public World HomeWorld { get; set; }
        public GameDate CurrentDate { get; set; } = new GameDate();
        public int Pension { get; set; }
        public int Debt { get; set; }
        public int Credits { get; set; }
        public string Notes { get; set; }
        public CharacterAvatar Avatar { get; set; } = new CharacterAvatar();

        private Race _race;
        /// <summary>Setting the race moves each attribute's racial bonus from the old race to the new one.</summary>
        public Race Race
        {
            get => _race;
            set
            {
                foreach (var a in Attributes)
                {
                    int bonus = value == null ? 0 : value.BonusFor(a.Name);
                    int delta = bonus - a.RacialBonus;
                    a.RacialBonus = bonus;
                    a.Value += delta;
                    a.UninjuredValue += delta;
                }
                _race = value;
            }
        }

        [JsonProperty(Order = -2)] public List<Attribute> Attributes { get; set; } = new List<Attribute>();
        public List<ISkill> Skills { get; set; } = new List<ISkill>();
        public List<Talent> Talents { get; set; } = new List<Talent>();
        public List<Trait> Traits { get; set; } = new List<Trait>();
        public List<IEquipment> Equipment { get; set; } = new List<IEquipment>();
        /// <summary>Instance ids of the worn or wielded items.</summary>
        public List<Guid> EquippedIds { get; set; } = new List<Guid>();
        public HashSet<ManualHealthState> States { get; set; } = new HashSet<ManualHealthState>();
        public Combat currentCombat { get; set; }
        public List<JournalEntry> Journal { get; set; } = new List<JournalEntry>();
        public List<Term> CareerHistory { get; set; } = new List<Term>();
        public List<Contact> EntityIKnow { get; set; } = new List<Contact>();
        [JsonIgnore] public List<Contact> Contacts => EntityIKnow;

        /// <summary>A new character of the first race in the core content, every attribute at 7.</summary>
        public static Character BlankCharacter
        {
            get
            {
                var c = new Character { Name = "New Character" };
                var race = CoreContent.Races.FirstOrDefault();
                var names = race != null ? race.AttributeNames : new List<string> { "Str", "Dex", "End", "Int", "Edu", "Soc" };
                foreach (var n in names) c.Attributes.Add(new Attribute(n, 7));
                c.Race = race;
                return c;
            }
        }

        // Attributes
        public List<Attribute> getAttributes() => Attributes;
        public void setAttributes(IEnumerable<Attribute> attributes) { Attributes = new List<Attribute>(attributes); }
        public Attribute getAttribute(string name) => Attributes.FirstOrDefault(a => string.Equals(a.Name, name, StringComparison.OrdinalIgnoreCase));
        /// <summary>The modifier of the named attribute; -3 when the character lacks it.</summary>
        public int getAttributeModifier(string name) { var a = getAttribute(name); return a == null ? -3 : a.Modifier; }

        // Skills, talents, traits
        /// <summary>Adds a copy of the skill unless one of that name is already there.</summary>
        public void addSkill(ISkill skill)
        {
            if (skill == null || Skills.Any(s => string.Equals(s.Name, skill.Name, StringComparison.OrdinalIgnoreCase))) return;
            var copy = skill.Clone();
            copy.Parent = skill.Parent;
            copy.SpecializationSkills.Clear();
            Skills.Add(copy);
        }
        public void removeSkill(ISkill skill)
        {
            if (skill == null) return;
            if (!Skills.Remove(skill)) Skills.RemoveAll(s => string.Equals(s.Name, skill.Name, StringComparison.OrdinalIgnoreCase));
        }
        public ISkill getSkill(string name) => Skills.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
        /// <summary>True when the named skill is learned (at any level, 0 included).</summary>
        public bool hasSkill(string name) { var s = getSkill(name); return s != null && s.Level > int.MinValue; }
        public void addTalent(Talent talent)
        {
            if (talent == null || Talents.Any(t => t.Name == talent.Name)) return;
            Talents.Add(talent.Clone());
            if (talent.associatedTrait != null && !hasTrait(talent.associatedTrait.Name)) addTrait(talent.associatedTrait);
        }
        public bool hasTrait(string name) => name != null && Traits.Any(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
        public void addTrait(Trait trait) { if (trait != null && !hasTrait(trait.Name)) Traits.Add(trait); }

        // Equipment
        /// <summary>
        /// Adds an item; asCopy adds a clone (the caller's object, e.g. a catalogue entry, stays
        /// untouched). Every carried item gets its own instance id.
        /// </summary>
        public void addEquipment(IEquipment item, bool asCopy = false)
        {
            if (item == null) return;
            if (asCopy) { item = item.Clone(); item.InstanceID = Guid.NewGuid(); }
            if (item.InstanceID == Guid.Empty || Equipment.Any(e => e.InstanceID == item.InstanceID && !ReferenceEquals(e, item)))
                item.InstanceID = Guid.NewGuid();
            if (!Equipment.Any(e => ReferenceEquals(e, item))) Equipment.Add(item);
        }

        /// <summary>Removes that item (the same object, or the carried one with its instance id; for a catalogue entry, a carried copy).</summary>
        public void removeEquipment(IEquipment item)
        {
            if (item == null) return;
            int i = Equipment.FindIndex(e => ReferenceEquals(e, item));
            if (i < 0 && item.InstanceID != Guid.Empty) i = Equipment.FindIndex(e => e.InstanceID == item.InstanceID);
            if (i < 0 && item.InstanceID == Guid.Empty) i = Equipment.FindIndex(e => Equals(e.Id, item.Id));
            if (i < 0) return;
            EquippedIds.Remove(Equipment[i].InstanceID);
            Equipment.RemoveAt(i);
            RecalculateAugmentations();
        }

        [JsonIgnore] public List<IEquipment> Equipped => Equipment.Where(e => EquippedIds.Contains(e.InstanceID)).ToList();

        /// <summary>Wears or wields a carried item; replaceWorn takes off other armour first.</summary>
        public void Equip(IEquipment item, bool replaceWorn = false)
        {
            if (item == null) return;
            if (!Equipment.Contains(item)) addEquipment(item);
            if (replaceWorn && item is Armor)
                foreach (var worn in Equipped.OfType<Armor>()) EquippedIds.Remove(worn.InstanceID);
            if (!EquippedIds.Contains(item.InstanceID)) EquippedIds.Add(item.InstanceID);
            RecalculateAugmentations();
        }

        public void UnEquip(IEquipment item)
        {
            if (item == null) return;
            EquippedIds.Remove(item.InstanceID);
            RecalculateAugmentations();
        }

        /// <summary>Sets each attribute's temporary augmentation from the gear worn.</summary>
        public void RecalculateAugmentations()
        {
            var worn = Equipped.OfType<Gear>().ToList();
            foreach (var a in Attributes) a.TemporaryAugmentation = worn.Sum(e => e.AttributeBonus(a.Name));
        }

        public List<Armor> getArmor() => Equipped.OfType<Armor>().ToList();

        /// <summary>The best protection among the armour worn against that damage.</summary>
        public int getArmorProtection(DamageType type)
        {
            var armor = getArmor();
            return armor.Count == 0 ? 0 : armor.Max(a => a.ProtectionAgainst(type));
        }

        /// <summary>The race's natural attack, else a plain unarmed strike.</summary>
        [JsonIgnore] public IWeapon Unarmed => (IWeapon)Race?.NaturalAttack?.Clone() ?? BlankRace.naturalAttack.Clone();

        // Contacts
        public void addEntityIKnow(Contact contact) { if (contact != null && !EntityIKnow.Contains(contact)) EntityIKnow.Add(contact); }
        public void removeEntityIKnow(Contact contact) { EntityIKnow.Remove(contact); }
    }
}
