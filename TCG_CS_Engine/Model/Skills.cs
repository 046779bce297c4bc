using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace com.torbelio.Traveller.DataModel
{
    /// <summary>A skill; Level int.MinValue means not learned.</summary>
    public interface ISkill : IAsset
    {
        int Level { get; set; }
        ISkill Parent { get; set; }
        void SetParent(ISkill parent);
        List<Attribute> Attributes { get; }
        List<ISkill> SpecializationSkills { get; }
        List<string> Categories { get; }
    }

    /// <summary>A skill from the rules. Skills are equal when their ids are.</summary>
    public class Skill : AssetBase, ISkill
    {
        public int Level { get; set; } = int.MinValue;
        public List<Attribute> Attributes { get; set; } = new List<Attribute>();
        public List<ISkill> SpecializationSkills { get; set; } = new List<ISkill>();
        public List<string> Categories { get; set; } = new List<string>();

        /// <summary>The master skill; stored as its id and name only.</summary>
        [JsonIgnore] public ISkill Parent { get; set; }
        [JsonProperty("Parent")]
        private ParentRef ParentStored
        {
            get => Parent == null ? null : new ParentRef { Id = Parent.Id, Name = Parent.Name };
            set => Parent = value == null ? null : new Skill { Id = value.Id, Name = value.Name };
        }
        private class ParentRef { public Guid Id; public string Name; }

        public void SetParent(ISkill parent) { Parent = parent; }

        public override bool Equals(object obj) => obj is ISkill s && s.Id == Id;
        public override int GetHashCode() => Id.GetHashCode();
    }

    /// <summary>A specialisation the player names (learned at the given level); it belongs to the user who made it.</summary>
    public class CustomSkill : Skill
    {
        public CustomSkill() { }
        public CustomSkill(string name, string description, string userId, ISkill parent, int level)
        {
            Name = name; Description = description; UserID = userId; Parent = parent; Level = level;
            if (parent != null)
            {
                Attributes = parent.Attributes.Select(a => new Attribute(a.Name, 0)).ToList();
                Categories = new List<string>(parent.Categories);
            }
        }
    }

    /// <summary>Marks a master skill whose specialisations the player names (as CustomSkills).</summary>
    public class FreeFormSkill : Skill { }

    public class Trait
    {
        public static readonly Trait PSIONIC = new Trait("Psionic", "Psi");
        public Trait() { }
        public Trait(string name, string associatedAttribute) { Name = name; this.associatedAttribute = associatedAttribute; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string associatedAttribute { get; set; }
        public override string ToString() => Name;
    }

    /// <summary>A psionic (or similar) talent: a level and the powers it unlocks.</summary>
    public class Talent : AssetBase
    {
        public int Level { get; set; }
        public Trait associatedTrait { get; set; } = Trait.PSIONIC;
        public List<Power> powers { get; set; } = new List<Power>();
        public override string ToString() => Name;
    }

    public class Power : AssetBase
    {
        public TalentRangeBands reach { get; set; }
        public int cost { get; set; }
        public int difficulty { get; set; } = 8;
        public string parentTalentName { get; set; }
    }
}
