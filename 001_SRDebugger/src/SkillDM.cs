/*
 * Wraps a character's skill, talent or power from the data model as one tree node with a nullable
 * level, where null means unlearned. The public skill and talent constructors build children
 * recursively (specializations, or the powers of a talent) and then read the current level from
 * the owning character's raw data. Powers instead derive their level from their parent talent.
 * TryChangeLevel is the only public path that edits a level: it validates through CanSetLevel,
 * writes the raw character, refreshes the owner's category skills, then calls the change observer
 * that a node shares with its children.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using _scripts.data_source.data_models;
using com.torbelio.Traveller.DataModel;

public class SkillDM
{
    #region Data
    public bool IsLearned { get { return Level.HasValue; } }
    public int? Level { get; private set; }
    public string LevelText
    {
        get
        {
            return Level.HasValue ? Level.ToString() : "-";
        }
    }
    /// <summary>
    /// Unlearned counts as -3, and a learned level is its own modifier, so level 0 gives 0.
    /// </summary>
    public int Modifier { get { return Level.HasValue ? (int)Level : -3; } }
    /// <summary>
    /// Powers take their range from the raw power's reach; skills and talents use the first entry
    /// of ActionRange.allRanges.
    /// </summary>
    public ActionRange Range { get { return type == SkillType.POWER ? new ActionRange(rawPower.reach) : ActionRange.allRanges[0]; } }
    public int Cost { get { return type == SkillType.POWER ? rawPower.cost : 0; } }
    public List<SkillDM> children { get; private set; }
    #endregion Data
    #region Raw Data
    private readonly UnityAction changeObserver;
    private readonly CharacterDM owner;
    public readonly ISkill rawSkill;
    public readonly Talent rawTalent;
    public readonly Power rawPower;
    #endregion Raw Data
    public readonly string title = "Laziness";
    public readonly string description = "Master of nothing";

    public readonly SkillType type;
    public readonly Attr attribute;
    public readonly SkillDM parent;
    /// <summary>
    /// Only SKILL nodes qualify. The name must contain all four words anywhere, ignoring case, so
    /// their order and spacing do not matter.
    /// </summary>
    public bool IsJackOfAllTrades { get { return type == SkillType.SKILL && IsThisJackOfAllTradesName(rawSkill.Name); } }
    private bool IsThisJackOfAllTradesName(string name)
    {
        bool containsJackOfAllTrades = 
            name.ToLowerInvariant().Contains("jack") &
            name.ToLowerInvariant().Contains("of") & 
            name.ToLowerInvariant().Contains("all") & 
            name.ToLowerInvariant().Contains("trades");
        return containsJackOfAllTrades;
    }


    #region Constructors
    public SkillDM(ISkill dmSkill, CharacterDM character, UnityAction whenChanged, SkillDM asChildOf = null) : base()
    {
        owner = character;
        // Stored before the children are made, so that they report their changes too.
        changeObserver = whenChanged;

        rawSkill = dmSkill;
        parent = asChildOf;
        type = SkillType.SKILL;

        title = dmSkill.Name;
        description = dmSkill.Description;
        // Sets Parent on the raw skill passed in, so the raw model links the specialization to its
        // parent.
        if (asChildOf != null)
        {
            rawSkill.Parent = asChildOf.rawSkill;
        }

        // Only the first listed attribute is used; an unparseable name leaves Attr.Non and logs a
        // warning.
        attribute = Attr.Non;
        if (rawSkill.Attributes != null && rawSkill.Attributes.Count > 0)
        {
            attribute = AttributeUtils.Parse(rawSkill.Attributes[0].Name);
            if (attribute == Attr.Non)
            {
                Log.Warning("Skill has wrong attribute: " + rawSkill.Attributes[0]);
            }
        }
        children = new List<SkillDM>();

        foreach (var s in rawSkill.SpecializationSkills)
        {
            // A free-form specialization slot first adds one child per CustomSkill on the
            // character whose Parent equals this raw skill, and then adds the slot itself.
            if (s is FreeFormSkill)
            {
                var freeForms = character.rawCharacter.Skills.Where(sk => sk is CustomSkill && sk.Parent != null && sk.Parent.Equals(rawSkill)).ToList();
                freeForms.ForEach(c => AddChild(character, c));
            }
            AddChild(character, s);
        }

        // Loading levels from the character fires no change.
        UpdateSkillFromCharacter();
    }

    public void AddChild(CharacterDM character, ISkill child)
    {
        children.Add(new SkillDM(child, character, changeObserver, this));
    }

    //power handling
    static int powerTitleHack = 1;
    /// <summary>
    /// Powers get no change observer and no children list. Their level is derived here from
    /// parentTalent, which must be non-null and already hold its loaded level.
    /// </summary>
    private SkillDM(Power dmPower, CharacterDM character, SkillDM parentTalent) : base()
    {
        type = SkillType.POWER;
        owner = character;
        rawPower = dmPower;
        parent = parentTalent;
        Level = PowerLevel();
        title = dmPower.Name;
        description = dmPower.Description;

        attribute = parentTalent.attribute;

        Log.Warning("NONAME_HANDLING_FOR_POWERS");
        // Empty names get "power N" from a static counter shared by every instance, so the
        // numbering keeps counting across all powers created.
        if (string.IsNullOrEmpty(title))
        {
            title = "power " + powerTitleHack;
            powerTitleHack++;
        }
    }

    public SkillDM(Talent dmTalent, CharacterDM character, UnityAction whenChanged) : base()
    {
        type = SkillType.TALENT;
        owner = character;
        rawTalent = dmTalent;

        title = dmTalent.Name;
        description = dmTalent.Description;
        // UpdateTalentFromCharacter below replaces this start value, setting null when the
        // character has no talent with this title.
        Level = dmTalent.Level;

        string atr = rawTalent.associatedTrait.associatedAttribute;
        attribute = AttributeUtils.Parse(atr);

        children = new List<SkillDM>();

        // Runs before the powers are created because each power's constructor reads this talent's
        // Level. With no children yet, only a value outside 0 to 15 is refused, and in that case
        // the start value stays.
        UpdateTalentFromCharacter();

        foreach (var p in rawTalent.powers)
        {
            p.parentTalentName = rawTalent.ToString();
            children.Add(new SkillDM(p, character, this));
        }

        changeObserver = whenChanged;
    }

    /// <summary>
    /// Talent level plus 8 minus the power's difficulty. Talent 2 with difficulty 10 gives 0, and
    /// difficulty 12 gives -2; an unlearned talent gives null.
    /// </summary>
    private int? PowerLevel()
    {
        int? pLevel = null;


        if (parent.Level.HasValue)
        {
            pLevel = parent.Level.Value + 8 - rawPower.difficulty;
        }

        return pLevel;
    }
    #endregion Constructos

    #region Implementation

    /// <summary>
    /// Skills return a copy of their raw categories, powers reuse their talent's categories, and
    /// talents use the name of their associated trait.
    /// </summary>
    public List<string> Categories()
    {
        switch (type)
        {
            case SkillType.SKILL: return new List<string>(rawSkill.Categories);
            case SkillType.POWER: return parent.Categories();
            case SkillType.TALENT: return new List<string> { rawTalent.associatedTrait.Name };
        }

        Log.Error( " NOT_IMPLMENENTED SkillDM categories for type: " + type.ToString());
        return new List<string>();
    }

    /// <summary>
    /// Rules, checked in order: powers are never editable; a level must be null or 0 to 15; a skill
    /// with children, unlike a talent, may only be null or 0; no node may be unlearned while a
    /// child is above 0. Example: a skill whose specialization is at 2 refuses 1 with
    /// PARENT_SKILL_LIMIT and refuses null with PARENT_SKILL_REQUIRED, but accepts 0.
    /// </summary>
    private SkillChangeStatus CanSetLevel(int? newLevel)
    {
        if (type == SkillType.POWER) return SkillChangeStatus.UNCHANGABLE;

        if (newLevel != null)
        {
            if (newLevel < 0 || newLevel > 15)
            {
                return SkillChangeStatus.WRONG_VALUE;
            }
        }

        if (children.Count > 0 && newLevel != null && newLevel > 0 && type != SkillType.TALENT)
        {
            return SkillChangeStatus.PARENT_SKILL_LIMIT;
        }

        bool childNeedsParent = false;
        children.ForEach(c => childNeedsParent |= (c.IsLearned && c.Level > 0));
        if (childNeedsParent && newLevel == null)
        {
            return SkillChangeStatus.PARENT_SKILL_REQUIRED;
        }

        return SkillChangeStatus.SUCCESS;
    }

    public SkillChangeStatus TryChangeLevel(int? to)
    {
        // An unchanged value, including null to null, succeeds without touching the character or
        // notifying the observer.
        if (Level == to) return SkillChangeStatus.SUCCESS;

        SkillChangeStatus result = CanSetLevel(to);
        if (result != SkillChangeStatus.SUCCESS)
        {
            return result;
        }

        // Captured before Level is overwritten, because IsLearned reads Level.
        var needsToBeAdded = !IsLearned;
        Level = to;

        if (to == null)
        {
            RemoveFromOwner();
        }
        else
        {
            if (needsToBeAdded)
            {
                AddToOwner();
            }
            // Runs after AddToOwner because it finds the character's entry by title.
            UpdateOwnerValue();                       
            
            if (type == SkillType.TALENT)
            {
                // Each power follows the new talent level through PowerLevel.
                children.ForEach(c=> c.Level = c.PowerLevel());
            }
        }
        // After any write, every SKILL-type category skill of the owner re-reads its own level and
        // its children's levels from the raw character.
        owner.CategorySkills.ForEach(s => { if (s.type == SkillType.SKILL) s.UpdateSkillFromCharacter(); });


        if (changeObserver != null) changeObserver();
        return result;
    }

    /// <summary>
    /// Powers never get here, because CanSetLevel refuses them first.
    /// </summary>
    private void RemoveFromOwner()
    {
        if (type == SkillType.SKILL)
        {
            Log.Error("does not work for specializations - removing: " + title + " OR it should be that after acuiring generic skill you automatically get all specializations at level 0?");
            var skill = FindRawSkill(this, owner.rawCharacter);
            owner.rawCharacter.removeSkill(skill);
            UnityEngine.Debug.Log("removed?= " + (owner.rawCharacter.getSkill(title) == null));
        }
        else if (type == SkillType.TALENT)
        {
            var t = FindRawTalent(this, owner.rawCharacter);
            owner.rawCharacter.Talents.Remove(t);
            Log.Warning("Engine doesn't have method ReomoveTalent... not sure if everything is Ok on engine side after directly accessing List of tallents");
        }
        else  
        {
            Log.Error("Can't remove SkillDM which is nor Skill nor Talent");
        }
    }

    private void AddToOwner()
    {
        if (type == SkillType.SKILL)
        {
            owner.rawCharacter.addSkill(rawSkill);
        }
        else if (type == SkillType.TALENT)
        {
            owner.rawCharacter.addTalent(rawTalent);
        }        
        else
        {
            Log.Error("can't add SkillDM which is nor Skill nor Talent");
        }
    }

    /// <summary>
    /// Called only for non-null levels, so GetValueOrDefault yields the new level.
    /// </summary>
    private void UpdateOwnerValue()
    {
        if (type == SkillType.SKILL)
        {
            FindRawSkill(this, owner.rawCharacter).Level = Level.GetValueOrDefault();
        }
        else if (type == SkillType.TALENT)
        {
            FindRawTalent(this, owner.rawCharacter).Level = Level.GetValueOrDefault();
        }
        else
        {
            Log.Error("can't change value of SkillDM which is nor Talent nor Skill");
        }
    }

    /// <summary>
    /// A raw level of int.MinValue counts as unlearned. If CanSetLevel rejects the stored value,
    /// Level keeps its current value, except on powers, which recompute from their parent. Then
    /// every child is refreshed recursively.
    /// </summary>
    private void UpdateSkillFromCharacter()
    {
        ISkill rawFound = FindRawSkill(this, owner.rawCharacter);
        int? ownerValue = null;
        if (rawFound != null && rawFound.Level > int.MinValue)
        {
            ownerValue = rawFound.Level;
        }
        if (CanSetLevel(ownerValue) == SkillChangeStatus.SUCCESS)
        {
            Level = ownerValue;
        }
        else if (type == SkillType.POWER)
        {
            Level = PowerLevel();
            Log.Debug("set power level to {0} of parent level {1} while difficulty is: {2}", Level, parent.Level, rawPower.difficulty);
        }
        children.ForEach(c => c.UpdateSkillFromCharacter());

    }

    private void UpdateTalentFromCharacter()
    {
        Talent rawFound = FindRawTalent(this, owner.rawCharacter);
        int? ownerValue = null;
        if (rawFound != null)
        {
            ownerValue = rawFound.Level;
        }
        if (CanSetLevel(ownerValue) == SkillChangeStatus.SUCCESS)
        {
            Level = ownerValue;
        }
    }


    /// <summary>
    /// Matches the character's skills by title, ignoring case. If none matches and the node has a
    /// parent, the parent's raw skill is found recursively and its specializations are searched by
    /// exact title. A hit is linked to the parent, added to the character and found again by the
    /// first loop, so a lookup can change the character.
    /// </summary>
    static ISkill FindRawSkill(SkillDM skill, Character inCharacter)
    {
        foreach (ISkill s in inCharacter.Skills)
        {
            if (s.Name.ToLower() == skill.title.ToLower())
            {
                return s;
            }
        }
        //important part is that skill might be a spec now
        if (skill.parent != null)
        {
            ISkill parent = FindRawSkill(skill.parent, inCharacter);
            if (parent == null) return null;

            foreach (ISkill s in parent.SpecializationSkills)
            {
                if (s.Name == skill.title)
                {
                    s.SetParent(parent);
                    inCharacter.addSkill(s);
                    return FindRawSkill(skill, inCharacter);
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Exact, case-sensitive title match: the first talent with that title is returned, or null if
    /// none matches.
    /// </summary>
    private static Talent FindRawTalent(SkillDM talent, Character inCharacter)
    {
        foreach (Talent t in inCharacter.Talents)
        {
            if (t.Name == talent.title) return t;
        }
        return null;
    }
    #endregion Implementation

    public override string ToString()
    {
        return title + " lvl. " + Level;
    }
}
