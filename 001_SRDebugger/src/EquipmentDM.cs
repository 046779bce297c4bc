/*
 * Wraps an IEquipment record for the UI. The constructor copies mass, cost, tech level, the parsed
 * primary attribute and the non-empty categories once; Name, Description and Traits read the
 * record live. Type checks on the record decide what kind of item it is, and Create picks
 * WeaponDM, AmmoDM or this base class to match. Subcomponents wraps the options and weapon or
 * computer parts of an IUpgradable item, and IsWeaponized walks them recursively. AddSubsytem and
 * RemoveSubsytem change the record's option list, so a list returned earlier by Subcomponents does
 * not show later changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.torbelio.Traveller.DataModel;
using com.torbelio.Traveller.DataModel.Equipment;
using UnityEngine;
using com.torbelio.Traveller.utility;

public class EquipmentDM 
{
    #region debugging
    /// <summary>
    /// The wrapped record, set once in the constructor. Every delegating member and type check
    /// reads it.
    /// </summary>
    public readonly IEquipment rawData = null;
    #endregion

    #region IDescribable
    public string Name { get { return rawData.Name; } }
    public string Description { get { return rawData.Description; } }
    #endregion

    /// <summary>
    /// Parsed once at construction by AttributeUtils.Parse, so later edits to the record are not
    /// reflected here.
    /// </summary>
    public Attr PrimaryAttribute { get; private set; }

    /// <summary>
    /// Holds only the non-null, non-empty entries of the record's categories; the constructor drops
    /// the others with a warning.
    /// </summary>
    public List<string> Categories { get; protected set; }

    public float Mass { get; protected set; }

    public int Cost { get; protected set; }

    public int? Durability { get; protected set; }

    public int TechLevel { get; protected set; }

    /// <summary>
    /// The constructor starts this as an empty list.
    /// </summary>
    public List<SkillDM> RequiredSkills { get; protected set; }

    /// <summary>
    /// Returns an empty list for items that are not IUpgradable. Otherwise options come first, then
    /// weapon and computer subcomponents not already collected. An entry counts as already
    /// collected when both its InstanceID and its Id match. Every call builds new wrappers through
    /// Create.
    /// </summary>
    public List<EquipmentDM> Subcomponents()
    {
        List<EquipmentDM> dm = new List<EquipmentDM>();

        if (!(rawData is IUpgradable upgradableComponent))
            return dm;

        List<IEquipment> extensive = new List<IEquipment>();
        
        foreach (IEquipmentOption option in upgradableComponent.Options)
            extensive.Add(option);

        // Where is evaluated lazily while extensive grows, so the check also sees parts added
        // earlier in this same loop. A weapon subcomponent listed twice is therefore added once.
        foreach (var thing in (rawData as IUpgradable).WeaponSubcomponents.Where(thing => !extensive.Any(e => e.InstanceID.Equals(thing.InstanceID) && e.Id.Equals(thing.Id))))
            extensive.Add(thing);
        
        foreach (var thing in (rawData as IUpgradable).ComputerSubcomponents.Where(thing => !extensive.Any(e => e.InstanceID.Equals(thing.InstanceID) && e.Id.Equals(thing.Id))))
            extensive.Add(thing);

        foreach (var thing in extensive)
            dm.Add(Create(thing));

        return dm;
    }

    public bool IsBattleDress { get { return (rawData is BattleDress); } }

    public bool IsWeponRelated()
    {
        // Tests concrete types: ammunition and weapons, plus options and augments for weapons or
        // computers.
        return rawData is Ammunition || rawData is WeaponOption || rawData is ComputerOption || rawData is WeaponAugment || rawData is ComputerAugment || rawData is Weapon;
    }

    public bool IsComputerRelated()
    {
        return rawData is IComputer;
    }

    public string Traits { get { return rawData.Traits; } }
    
    public bool IsGeneralUpgradable()
    {
        // Computers are excluded even when they are IUpgradable, so they are reported only through
        // IsComputerRelated.
        return !(rawData is IComputer) && IsUpgradable();
    }

    public bool IsUpgradable()
    {
        return rawData is IUpgradable;
    }

    public IComputer GetComputer()
    {
        if (IsComputerRelated())
            return (rawData as IComputer);

        return null;
    }

    public BattleDress GetBattleDress()
    {
        if (IsBattleDress)
            return rawData as BattleDress;

        return null;
    }

    public IUpgradable GetUpgradable()
    {
        return rawData as IUpgradable;
    }

    public IWeapon GetWeapon()
    {
        return (rawData as IWeapon);
    }

    /// <summary>
    /// Kinetic protection for Armor; 0 for every other item. LaserProtectionValue below follows the
    /// same rule for laser protection.
    /// </summary>
    public int ProtectionValue
    {
        get {
            if (rawData is Armor)
                return (rawData as Armor).ProtectionKinetic;

            return 0;
        }
    }

    public int LaserProtectionValue
    {
        get
        {
            if (rawData is Armor)
                return (rawData as Armor).ProtectionLaser;
            return 0;
        }
    }

    public bool IsWeaponized()
    {
        return IsWeaponized(this);
    }

    /// <summary>
    /// Returns a new list, empty when the item is not upgradable or its allowed list is null.
    /// Callers can change it without touching the record.
    /// </summary>
    public List<string> AllowedUpgradeCategories()
    {
        List<string> categories = new List<string>();

        if (rawData is IUpgradable)
        {
            List<string> allowed = (rawData as IUpgradable).AllowedUpgradeCategories;
            if (allowed != null)
            {
                categories.AddRange(allowed);
            }
        }
        return categories;
    }

    public void Rename(string newName)
    {        
        Log.Warning("NOT_IMPLEMENTED: renaming Equipment");    
    }

    /// <summary>
    /// Uses the first IMAGE-tagged binary asset child. Returns null when there is none, when its
    /// contents are null (thrown and logged below) or when decoding fails. The 4x4 size is only a
    /// starting size, because Texture2D.LoadImage resizes the texture to the decoded image.
    /// </summary>
    public Texture2D Image()
    {
        var img = rawData.GetChildren<LicensedBinaryAsset>(AssetTag.IMAGE, default(AssetTag)).FirstOrDefault();
        if (img == null)
        {
            return null;
        }

        try {
            var assetBytes = img.Contents;
            if (assetBytes == null)
            {
                throw new Exception("asset.contents is null");
            }
            Texture2D tex = new Texture2D(4, 4, TextureFormat.ARGB32, false);
            return tex.LoadImage(assetBytes) ? tex : null;
        } 
        catch (Exception e)
        {
            Log.Error("couldn't read image for equipment: [" + Name + "]: " + e);
            return null;
        }
    }

    /// <summary>
    /// Casts the record to the concrete Equipment type, so a record that implements IEquipment
    /// without deriving from Equipment throws InvalidCastException.
    /// </summary>
    public virtual string StatsDescription()
    {
        return Utility.GetStatistics((Equipment)this.rawData);
    }

    /// <summary>
    /// The wrapper that fits the item's kind: a weapon gets a WeaponDM, ammunition an AmmoDM.
    /// </summary>
    public static EquipmentDM Create(IEquipment equipment)
    {
        // IWeapon is tested before IAmmunition, so an item that implements both becomes a
        // WeaponDM.
        if (equipment is IWeapon weapon)
            return new WeaponDM(weapon);
        if (equipment is IAmmunition ammunition)
            return new AmmoDM(ammunition);
        return new EquipmentDM(equipment);
    }

    /// <summary>
    /// Protected so that instances come from Create, which chooses the subclass.
    /// </summary>
    protected EquipmentDM(IEquipment equipment)
    {
        if (equipment == null)
        {
            Debug.LogError("Noooo... it's not enough magic, there is no way to create equipment from nothing");
        }

        this.rawData = equipment;

        this.PrimaryAttribute = AttributeUtils.Parse(this.rawData.PrimaryAttribute);

        this.Mass = (float) this.rawData.Weight;

        this.Cost = this.rawData.Cost;

        this.TechLevel = this.rawData.TechLevel;

        this.RequiredSkills = new List<SkillDM>();

        this.Categories = new List<string>();
        foreach (var cat in rawData.Categories)
        {
            // Any() on a string is true when it has at least one character, so "" is dropped while
            // a whitespace-only " " is kept.
            if (cat != null && cat.Any())
            {
                this.Categories.Add(cat);
            } else
            {
                Debug.LogWarning("Found a null or empty category in ["+rawData.Name+":"+rawData.Id+"]");
            }
        }
    }

    /// <summary>
    /// Matches by InstanceID only, so a separate copy of the same template counts as not contained.
    /// Returns false when this item is not UpgradableEquipment or the component is not an
    /// IEquipmentOption.
    /// </summary>
    public bool IsContaining(EquipmentDM component)
    {
        if(!(rawData is UpgradableEquipment))
        {
            return false;
        }

        if (!(component.rawData is IEquipmentOption))
        {
            return false;
        }

        foreach(var eq in (rawData as UpgradableEquipment).Options)
        {
            if (eq.InstanceID == component.rawData.InstanceID)
            {
                return true;
            }
        }

        return false;
    }

    public int CalculateBonus(int difficulty)
    {
        return 2;
    }

    public List<EquipmentDM> Slots()
    {
        return null;
    }

    public int AugumentationValue(Attr forAttribute)
    {
        if (!(this.rawData is Augmentation))
        {
            return 0;
        }

        if (!(this.rawData as Augmentation).AugmentationTypes.Contains(AugmentationType.CharacteristicAugmentation))
        {
            return 0;
        }

        Debug.LogError("not handled new  data model");
        return 0;
    }

    /// <summary>
    /// Has the same preconditions as IsContaining and returns AddOption's result unchanged. The
    /// option counts before and after are logged for debugging.
    /// </summary>
    public bool AddSubsytem(EquipmentDM component)
    {
        Debug.Log(this.Name + ".AddSubsystem(" + component.Name + ")");

        if (!(rawData is UpgradableEquipment))
        {
            Debug.Log("can't add to non upgradable");
            return false;
        }

        if (!(component.rawData is IEquipmentOption))
        {
            Debug.Log("can't add something what's not an option");
            return false;
        }

        UpgradableEquipment upgradable = rawData as UpgradableEquipment;
        IEquipmentOption subcomponent = component.rawData as IEquipmentOption;

        Debug.LogFormat("trying to add {0} to {1}, there are {2} subcomponents before adding ",
            subcomponent.Name,
            upgradable.Name,
            upgradable.Options.Count);

        var result = upgradable.AddOption(subcomponent);

        Debug.LogFormat("result seemes to be {0}, and there are {1} subcomponents after adding",
            result,
            upgradable.Options.Count);

        return result;
    }

    /// <summary>
    /// Membership is tested with Options.Contains, which uses the collection's own equality rather
    /// than the InstanceID match used by IsContaining. Returns true once RemoveOption has been
    /// called.
    /// </summary>
    public bool RemoveSubsytem(EquipmentDM component)
    {
        if (!(rawData is UpgradableEquipment))
        {
            Debug.LogWarning("wrong call, can't remove option from something what is not upgradable: " + this.Name);
            return false;
        }

        if (!(component.rawData is IEquipmentOption))
        {
            Debug.LogWarning("wrong call, can't remove something what is not an IEquipmentOption (" + component.Name +")");
            return false;
        }

        UpgradableEquipment upgradable = rawData as UpgradableEquipment;
        IEquipmentOption subcomponent = component.rawData as IEquipmentOption;

        Debug.LogFormat("removing: {0}, before there is {1} components", subcomponent.Name, upgradable.Options.Count);

        if (!upgradable.Options.Contains(subcomponent))
        {
            Debug.LogWarningFormat("wrong call, [{0}] is not an option added to [{1}], can't remove", subcomponent.Name, upgradable.Name);
            return false;
        }

        upgradable.RemoveOption(subcomponent);

        Debug.LogFormat("... after there is {0} components", upgradable.Options.Count);

        return true;
    }

    /// <summary>
    /// Depth-first search that stops at the first WeaponDM found at any depth. For example, armour
    /// whose option wraps an IWeapon part yields a WeaponDM through Create, so the result is true.
    /// Non-upgradable items end the search with an empty list.
    /// </summary>
    private bool IsWeaponized(EquipmentDM stuff)
    {
        if (stuff is WeaponDM)
        {
            return true;
        }

        List<EquipmentDM> components = stuff.Subcomponents();

        if (components.Count == 0)
        {
            return false;
        }


        foreach (EquipmentDM component in components)
        {
            if (IsWeaponized(component))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Compares the records' Id values; a null argument gives false. IsTheSameInstance below
    /// compares InstanceID the same way.
    /// </summary>
    public bool IsTheSameTemplate(EquipmentDM other)
    {
        if (other == null)
        {
            return false;
        }


        return this.rawData.Id == other.rawData.Id;
    }

    public bool IsTheSameInstance(EquipmentDM other)
    {
        if (other == null)
        {
            return false;
        }

        return this.rawData.InstanceID == other.rawData.InstanceID;
    }

    /// <summary>
    /// Logs reference equality of the two wrappers and of their records next to names and ids, for
    /// debugging.
    /// </summary>
    public void LogComparsion(EquipmentDM other)
    {
        if (other == null)
        {
            Debug.Log("differs from null");
            return;
        }

        Debug.LogFormat("areTheSame: {0}", other == this);
        Debug.LogFormat("names: {0}  -vs-  {1}", Name, other.Name);
        Debug.LogFormat("id's: {0}  -vs-  {1}", this.rawData.Id, other.rawData.Id);
        Debug.LogFormat("the same under?= {0}", this.rawData == other.rawData);
    }
}
