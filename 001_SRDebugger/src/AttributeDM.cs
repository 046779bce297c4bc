/*
 * Wraps one raw character attribute and derives injury, modifier and enabled state from it.
 * Changes to the value (injury, healing or overwrite) re-check whether the owner character is
 * dead. The check looks at the owner's Str, End and Dex, so it depends on the owner already
 * knowing those attributes. Optional attributes exist only when the owner has the trait that
 * RequiredTrait names.
 */
using _scripts.data_source.data_models;
using com.torbelio.Traveller.DataModel;
using System;
using System.Collections.Generic;
using System.Linq;
using Attribute = com.torbelio.Traveller.DataModel.Attribute;

public class AttributeDM
{
    /// <summary>
    /// Offset large enough that an injury of this size or more counts as disabled in IsEnabled.
    /// </summary>
    private const int DISABLED_VALUE = 4096;

    public Attribute RawAttribute;
    private readonly CharacterDM owner;

    public static string RequiredTrait(Attr forAttribute)
    {
        if(forAttribute == Attr.Psi)
        {
            return "Psionic";
        }

        return null;
    }

    /// <summary>
    /// Collects every Attr for which RequiredTrait gives a trait; with the current mapping that is
    /// just Psi.
    /// </summary>
    public static List<Attr> OptionalAttributes()
    {
        List<Attr> optionalAttributes = new List<Attr>();

        foreach (Attr attr in Enum.GetValues(typeof(Attr)))
        {
            if (RequiredTrait(attr) != null)
            {
                optionalAttributes.Add(attr);
            }
        }

        return optionalAttributes;
    }

    public Attr Type { get; private set; }
    public bool IsOptional => RequiredTrait(Type) != null;
    /// <summary>
    /// Non-optional attributes are always enabled; optional ones need both an injury below
    /// DISABLED_VALUE and the owner having the trait.
    /// </summary>
    public bool IsEnabled => !IsOptional || (Injury < DISABLED_VALUE && owner.rawCharacter.hasTrait(RequiredTrait(Type)));
    public int TotalValue => RawAttribute.TotalValue;
    public int BaseValue => RawAttribute.UninjuredValue;
    public int Augumentation => RawAttribute.TemporaryAugmentation;
    /// <summary>
    /// Injury is the gap between the uninjured and the current value, e.g. uninjured 8 and value 5
    /// gives 3.
    /// </summary>
    public int Injury => RawAttribute.UninjuredValue - RawAttribute.Value;
    public int Modifier => ModifierForValue(TotalValue);
    public int RacialBonus => RawAttribute.RacialBonus;    


    public AttributeDM(Attribute attribute, CharacterDM owner)
    {
        RawAttribute = attribute;
        // The owner must be set before CheckHealthState, which looks up sibling attributes through
        // it.
        this.owner = owner;

        Type = FindType(attribute);

        CheckHealthState();
        UpdateAugumentation();
    }

    public bool IsInjured => Injury > 0;

    public void ApplyInjury(int damage)
    {
        // Clamps damage to the current value, e.g. value 3 and damage 5 applies 3 and leaves 0.
        if (damage > RawAttribute.Value)
            damage = RawAttribute.Value;

        RawAttribute.Value -= damage;
        CheckHealthState();
    }

    public void SetDisabledValue(bool isToBeDisabled = true)
    {
        if (isToBeDisabled)
        {
            RawAttribute.Subtract(DISABLED_VALUE);
        }
        else
        {
            RawAttribute.Add(DISABLED_VALUE);
        }
    }


    /// <summary>
    /// The character counts as alive when at least two of Str, End and Dex have a total above zero.
    /// For example, Str 0, End 0 and Dex 5 sum to 1, so Dead is added. The state is only added or
    /// removed when it changes, so no duplicate is added. If any of the three attributes is not
    /// found, the method returns without changing state.
    /// </summary>
    private void  CheckHealthState()
    {
        AttributeDM endAttr = owner.FindAttribute(Attr.End);
        if (endAttr == null) return;

        int endModifier = endAttr.TotalValue > 0 ? 1 : 0;

        AttributeDM strAttr = owner.FindAttribute(Attr.Str);
        if (strAttr == null) return;
      
        int strModifier = strAttr.TotalValue > 0 ? 1 : 0;

        AttributeDM dexAttr = owner.FindAttribute(Attr.Dex);
        if (dexAttr == null) return;

        int dexModifier = dexAttr.TotalValue > 0 ? 1 : 0;


        bool isAlive = strModifier + endModifier + dexModifier > 1;
        if (!isAlive && !owner.States().Contains(ManualHealthState.Dead))
            owner.AddState(ManualHealthState.Dead);

        if (isAlive && owner.States().Contains(ManualHealthState.Dead))
            owner.RemoveState(ManualHealthState.Dead);
    }

    public void Heal(int healValue)
    {
        // Caps healing at the uninjured value, e.g. value 5, uninjured 7 and heal 4 applies only
        // 2.
        if (RawAttribute.Value + healValue > RawAttribute.UninjuredValue)
            healValue = RawAttribute.UninjuredValue - RawAttribute.Value;

        RawAttribute.Value += healValue;
        CheckHealthState();
    }

    /// <summary>
    /// Gets the modifier from a throwaway data-model Attribute initialised to the value, so the
    /// data model's own rule decides it.
    /// </summary>
    public static int ModifierForValue(int value)
    {
        var dummy = new Attribute();
        dummy.InitializeValue(value);

        return dummy.Modifier;
    }

    public void Overwrite(int uninjuredValue, int value)
    {
        RawAttribute.UninjuredValue = uninjuredValue;
        RawAttribute.Value = value;
        CheckHealthState();
    }

    public void UpdateAugumentation()
    {
    }
    
    private Attr FindType(Attribute of)
    {
        // Assumes Attr members are numbered from 0 to count-1. It starts at 1, so the member with
        // value 0 is never matched, and names are compared ignoring case.
        int count = Enum.GetNames(typeof(Attr)).Length;
        for (int i = 1; i < count; i++)
        {
            Attr type = (Attr)i;
            if (of.Name.ToLower() == type.ToString().ToLower())
                return type;
        }

        Log.Error("Couldn't find type of attribute: " + of.Name);

        return Attr.Non;
    }
}

public static class AttributeUtils
{
    /// <summary>
    /// Null or empty input gives Attr.Non. Otherwise the name is lowercased, passed through
    /// X_General.ToUpperFirst and parsed; Enum.Parse throws if no member name matches.
    /// </summary>
    public static Attr Parse(string name)
    {
        if (String.IsNullOrEmpty(name))
            return Attr.Non;

        string transformed = X_General.ToUpperFirst(name.ToLower());
        return (Attr)Enum.Parse(typeof(Attr), transformed);
    }
}
