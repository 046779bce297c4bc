using System;
using System.Collections.Generic;
using System.Linq;
using _scripts.data_source.data_models;

/// <summary>
/// Older attack panel: equipment WeaponSlot rows pick the weaponized item, subsystem rows pick the
/// weapon part (or unarmed/natural), CombatSlot rows roll the attack and then the damage of a hit.
/// The attack and damage rules here serve the FFD attack window as well.
/// </summary>
public class AttackPanelVC : UpdatableVC
{
    public class AttackResult
    {
        public int guiIndex;
        public int attackRoll;
        public int damageRoll;
    }

    // An attack total of 8 or more hits; what is over 8 is the effect.
    public const int HitTarget = 8;

    private EquipmentDM _equipment;
    private WeaponDM _weapon;
    private AttackType _type;
    private int? _lastAttack;

    private List<WeaponSlot> Slots(bool subsystems) =>
        GetComponentsInChildren<WeaponSlot>(true).Where(s => s.IsSubsytem == subsystems).ToList();

    private List<CombatSlot> CombatSlots(bool damage) =>
        GetComponentsInChildren<CombatSlot>(true).Where(s => s.IsDamage == damage).ToList();

    protected override void OnEnable()
    {
        base.OnEnable();

        // The equipped weaponized items fill the equipment rows; spare rows stay empty and locked.
        List<EquipmentDM> weaponized = DataModel.Character.InventoryEquipped().FindAll(e => e.IsWeaponized());
        List<WeaponSlot> slots = Slots(false);
        for (int i = 0; i < slots.Count; i++)
        {
            slots[i].Setup(i < weaponized.Count ? weaponized[i] : null);
        }

        SetWeaponizedEquipment(null);
    }

    /// <summary>
    /// Lists the weapon parts of the item (the item itself first when it is a weapon); with no item
    /// the rows offer unarmed and natural attacks.
    /// </summary>
    public void SetWeaponizedEquipment(EquipmentDM equipment)
    {
        _equipment = equipment;
        List<WeaponSlot> slots = Slots(true);
        if (_equipment == null)
        {
            AttackType[] bare = { AttackType.UNARMED, AttackType.NATURAL };
            for (int i = 0; i < slots.Count; i++)
            {
                slots[i].Setup(null, i < bare.Length ? bare[i] : AttackType.WEAPON);
            }
        }
        else
        {
            List<WeaponDM> parts = new List<WeaponDM>();
            if (_equipment is WeaponDM) parts.Add(_equipment as WeaponDM);
            parts.AddRange(_equipment.Subcomponents().Select(c => EquipmentDM.Create(c.rawData)).OfType<WeaponDM>());
            for (int i = 0; i < slots.Count; i++)
            {
                slots[i].Setup(i < parts.Count ? parts[i] : null);
            }
        }

        SetWeaponSubsystem(null, _equipment == null ? AttackType.NO_EQUIPMENT : AttackType.WEAPON);
    }

    /// <summary>
    /// A new choice clears earlier rolls; the attack can be rolled once something usable is chosen.
    /// </summary>
    public void SetWeaponSubsystem(WeaponDM weapon, AttackType type)
    {
        _weapon = weapon;
        _type = type;
        _lastAttack = null;

        bool canAttack = _weapon != null || _type == AttackType.UNARMED || _type == AttackType.NATURAL;
        foreach (CombatSlot slot in CombatSlots(false))
        {
            if (canAttack) slot.SetResult(null);
            else slot.SetDisabled();
        }
        foreach (CombatSlot slot in CombatSlots(true))
        {
            slot.SetDisabled();
        }
    }

    public void RollAttack()
    {
        _lastAttack = AttackRoll(DataModel.Character, _weapon, _type, 0);
        foreach (CombatSlot slot in CombatSlots(false))
        {
            slot.SetResult(_lastAttack);
        }

        // Damage is rolled only for a hit.
        bool hit = _lastAttack >= HitTarget;
        foreach (CombatSlot slot in CombatSlots(true))
        {
            if (hit) slot.SetResult(null);
            else slot.SetDisabled();
        }
    }

    public void RollDamage(CombatSlot slot)
    {
        if (!_lastAttack.HasValue) return;
        slot.SetResult(DamageRoll(DataModel.Character, _weapon, _lastAttack.Value - HitTarget, false));
    }

    /// <summary>
    /// 2D6 + skill + characteristic modifier + modifier. A weapon uses its skill (untrained -3) and
    /// its primary characteristic, else DEX; unarmed uses Unarmed (Melee when not learned) and
    /// natural attacks Natural, both with STR.
    /// </summary>
    public static int AttackRoll(CharacterDM character, WeaponDM weapon, AttackType type, int modifier)
    {
        string skillName = weapon != null ? weapon.SkillName : type == AttackType.NATURAL ? "Natural" : "Unarmed";
        SkillDM skill = SkillFilter.FindByName(character.CategorySkills, skillName);
        if (weapon == null && type != AttackType.NATURAL && (skill == null || !skill.IsLearned))
        {
            skill = SkillFilter.FindByName(character.CategorySkills, "Melee");
        }

        Attr attr = weapon == null ? Attr.Str : weapon.PrimaryAttribute != Attr.Non ? weapon.PrimaryAttribute : Attr.Dex;
        AttributeDM attribute = character.FindAttribute(attr);

        int total = modifier + (skill != null ? skill.Modifier : -3) + (attribute != null ? attribute.Modifier : 0);
        return new DiceRollDSix(2, total).Result;
    }

    /// <summary>
    /// The weapon's dice (the loaded round's when the weapon has none) + its damage modifier + the
    /// modifiers of the characteristics it names + the attack's effect, times its multiplier; a
    /// burst adds the dice count. Destructive (x10) weapons don't add the effect. No weapon means
    /// the character's unarmed attack.
    /// </summary>
    public static int DamageRoll(CharacterDM character, WeaponDM weapon, int effect, bool isBurst)
    {
        if (weapon == null) weapon = new WeaponDM(character.rawCharacter.Unarmed);
        var raw = weapon.GetWeapon();

        int dice = weapon.Damage;
        AmmoDM ammo = weapon.LoadedAmmo();
        if (dice <= 0 && ammo != null && ammo.DescribeDamage().Length > 0 && char.IsDigit(ammo.DescribeDamage()[0]))
        {
            dice = ammo.DescribeDamage()[0] - '0';
        }

        int modifier = raw.DamageModifier + (raw.DamageMultiplier == 10 ? 0 : effect) + (isBurst ? weapon.Damage : 0);
        foreach (string stat in raw.StatsModifyingDamage ?? new List<string>())
        {
            if (Enum.TryParse(stat.Length > 3 ? stat.Substring(0, 3) : stat, true, out Attr attr) && character.FindAttribute(attr) != null)
            {
                modifier += character.FindAttribute(attr).Modifier;
            }
        }

        return Math.Max(0, raw.DamageMultiplier * new DiceRollDSix(dice, modifier).Result);
    }
}
