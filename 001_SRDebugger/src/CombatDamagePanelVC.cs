/*
 * Drives a combat damage panel where the user picks a damage mode and sets damage, armour-pierce,
 * cover and armour. The panel then works out how much damage gets through and spreads it over End,
 * then Str and Dex. Each button handler changes one modifier and calls UpdateView, which computes
 * RawValue and hands it to SpreadDamageToAttributes. That method routes the value into the toggled
 * attributes, shows the leftover, gates the apply button and ends with CheckStates, which labels
 * the character Normal, Unconscious or Dead. SetupForMode decides which modifiers are shown or
 * locked and preloads armour from the character's protection for the chosen damage type.
 */
using _scripts.data_source.data_models;
using com.torbelio.DCS.UI;
using com.torbelio.Traveller;
using com.torbelio.Traveller.DataModel;
using com.torbelio.Traveller.DataModel.Equipment;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CombatDamagePanelVC : EndStrDexManagerVC
{
    [SerializeField]
    private ColoredToggleVC _radiationBtn;

    [SerializeField]
    private Image _radiationIcon;

    [SerializeField]
    private AdjustableModifierVC _damageModifier;

    [SerializeField]
    private AdjustableModifierVC _pierceModifier;

    [SerializeField]
    private AdjustableModifierVC _coverModifier;

    [SerializeField]
    private AdjustableModifierVC _armorModifier;

    [SerializeField]
    private Text _armorInfo;

    [SerializeField]
    private Text _characterStates;

    /// <summary>
    /// Remembers which of Str and Dex was switched on first, so leftover damage goes to that one
    /// before the other; set in OnAttributeToggle and read in SpreadDamageToAttributes.
    /// </summary>
    private bool _topAttributeWasSelectedFirst;

    public CombatDamageMode CurrentMode { get; private set; }

    protected override void Awake()
    {
        // Set before base.Awake so the flag is already true while the base class's Awake runs.
        _isDamaging = true;
        base.Awake();
    }

    protected override void OnEnable()
    {
        // Each modifier restarts at 0 on every enable and gets UpdateView as its change callback;
        // SetupForMode then overwrites armour with the character's kinetic protection for Standard
        // mode.
        _damageModifier.Value.RawValue = 0;
        _damageModifier.Value.Setup(UpdateView);
        _pierceModifier.Value.RawValue = 0;
        _pierceModifier.Value.Setup(UpdateView);
        _coverModifier.Value.RawValue = 0;
        _coverModifier.Value.Setup(UpdateView);
        _armorModifier.Value.RawValue = 0;
        _armorModifier.Value.Setup(UpdateView);
        SetupForMode(CombatDamageMode.Standard);

        // Apply and the Str and Dex toggles start locked; SpreadDamageToAttributes unlocks Str and
        // Dex only after End has taken damage and some is left over.
        _applyBtn.SetDisabled(true);
        StrAttribute.SetDisabled(true);
        DexAttribute.SetDisabled(true);
        base.OnEnable();
    }

    public override void UpdateView()
    {
        base.UpdateView();

        // Armour names are joined with a trailing separator, e.g. "Armor: Cloth, Mesh, "; with no
        // armour the text reads "Armor: None".
        List<Armor> armorList = DataModel.Character.rawCharacter.getArmor();
        string armorString = "";
        foreach (Armor armor in armorList)
        {
            armorString += armor.Name + ", ";
        }
        string armorText = ((armorList.Count <= 0) ? "None" : armorString);
        _armorInfo.text = "Armor: " + armorText;

        // Pierce only reduces armour that is above 0, and the result is floored at 0. Example:
        // armour 5, pierce 2, cover 1 and damage 10 give protection 3 + 1 = 4 and RawValue 6;
        // armour 2 with pierce 5 gives armour 0, so only cover protects.
        int armorValue = _armorModifier.Value.RawValue;
        if (armorValue > 0)
        {
            armorValue -= _pierceModifier.Value.RawValue;
        }

        if (armorValue < 0)
        {
            armorValue = 0;
        }

        int protection = armorValue + _coverModifier.Value.RawValue;
        RawValue = _damageModifier.Value.RawValue - protection;

        // Damage below total protection becomes 0 rather than negative.
        if (RawValue < 0)
        {
            RawValue = 0;
        }

        SpreadDamageToAttributes();

        // Runs on every refresh, so the mode colour set by OnModeBtns lasts only until the next
        // UpdateView.
        _radiationBtn.SetDisabled(true);
        _radiationIcon.color = UIColorValues.Color(UIColor.BLUE_DARK);
    }

    /// <summary>
    /// Updates the first-selected flag only when exactly one of Str and Dex is on; with both on the
    /// earlier choice is kept, and with neither on the flag is left as it was.
    /// </summary>
    protected override void OnAttributeToggle(AttributeToggleVC toggle)
    {
        if (StrAttribute.Toggle.isOn && !DexAttribute.Toggle.isOn)
        {
            _topAttributeWasSelectedFirst = true;
        }
        else if (!StrAttribute.Toggle.isOn && DexAttribute.Toggle.isOn)
        {
            _topAttributeWasSelectedFirst = false;
        }

        UpdateView();
    }

    protected void SpreadDamageToAttributes()
    {
        // Damage flows into End first, and only if End is toggled on; without End, all three are
        // restored and Str and Dex locked. The return of AddValueToAttribute is taken as the
        // damage still left after that attribute.
        int damageLeft = RawValue;
        if (EndAttribute.Toggle.isOn)
        {
            damageLeft = AddValueToAttribute(damageLeft, EndAttribute);
            // In Stun mode damage stops at End, so Str and Dex are reset and locked even when some
            // damage remains.
            if (damageLeft > 0 && CurrentMode != CombatDamageMode.Stun)
            {
                StrAttribute.SetDisabled(disabled: false);
                DexAttribute.SetDisabled(disabled: false);
                // The attribute chosen first takes damage first and the second gets only what is
                // left; an attribute that is off or not reached is restored to its values.
                if (_topAttributeWasSelectedFirst)
                {
                    if (StrAttribute.Toggle.isOn)
                    {
                        damageLeft = AddValueToAttribute(damageLeft, StrAttribute);
                    }
                    else
                    {
                        StrAttribute.RestoreValues();
                    }

                    if (damageLeft > 0 && DexAttribute.Toggle.isOn)
                    {
                        damageLeft = AddValueToAttribute(damageLeft, DexAttribute);
                    }
                    else
                    {
                        DexAttribute.RestoreValues();
                    }
                }
                else
                {
                    if (DexAttribute.Toggle.isOn)
                    {
                        damageLeft = AddValueToAttribute(damageLeft, DexAttribute);
                    }
                    else
                    {
                        DexAttribute.RestoreValues();
                    }

                    if (damageLeft > 0 && StrAttribute.Toggle.isOn)
                    {
                        damageLeft = AddValueToAttribute(damageLeft, StrAttribute);
                    }
                    else
                    {
                        StrAttribute.RestoreValues();
                    }
                }
            }
            else
            {
                ResetStrAndDex(disable: true);
            }
        }
        else
        {
            EndAttribute.RestoreValues();
            ResetStrAndDex(disable: true);
        }

        // The leftover shown is never negative.
        if (damageLeft < 0)
        {
            damageLeft = 0;
        }

        if (_value != null)
        {
            _value.text = damageLeft.ToString();
        }

        // Apply is allowed when all positive damage has been placed, when CountZeroAttributes
        // reports all three at 0, or in Stun mode when it reports exactly one. Example: RawValue 6
        // with End taking 4 and Str 2 leaves damageLeft 0 and enables apply.
        bool canApply = (RawValue > 0 && damageLeft == 0) || CountZeroAttributes() == 3 || (CurrentMode == CombatDamageMode.Stun && CountZeroAttributes() == 1);
        _applyBtn.SetDisabled(!canApply);
        CheckStates();
    }

    private void ResetStrAndDex(bool disable)
    {
        StrAttribute.RestoreValues();
        DexAttribute.RestoreValues();
        StrAttribute.SetDisabled(disable);
        DexAttribute.SetDisabled(disable);
    }

    public void OnModeBtns(CombatDamageToggleVC button)
    {
        // Acts only when the toggle turns on, so a toggle turning off does not re-run setup;
        // Radiation shows violet, every other mode green.
        if (button.GetComponent<Toggle>().isOn)
        {
            Color color = UIColorValues.Color((button.Type != CombatDamageMode.Radiation) ? UIColor.GREEN : UIColor.VIOLET);
            _radiationIcon.color = color;
            SetupForMode(button.Type);
        }
    }

    public void OnDamageBtns(bool increased)
    {
        // No bound here: damage may go below 0, but UpdateView clamps the resulting RawValue to 0.
        if (increased)
        {
            _damageModifier.Value.RawValue++;
        }
        else
        {
            _damageModifier.Value.RawValue--;
        }

        UpdateView();
    }

    public void OnPierceBtns(bool increased)
    {
        // Pierce has no lower bound here; a negative pierce raises positive armour in UpdateView,
        // e.g. armour 5 with pierce -1 gives 6.
        if (increased)
        {
            _pierceModifier.Value.RawValue++;
        }
        else
        {
            _pierceModifier.Value.RawValue--;
        }

        UpdateView();
    }

    public void OnCoverBtns(bool increased)
    {
        if (increased)
        {
            _coverModifier.Value.RawValue++;
        }
        else
        {
            _coverModifier.Value.RawValue--;
        }

        UpdateView();
    }

    public void OnArmorBtns(bool increased)
    {
        if (increased)
        {
            _armorModifier.Value.RawValue++;
        }
        else
        {
            _armorModifier.Value.RawValue--;
        }

        UpdateView();
    }

    protected override void CheckStates()
    {
        int zeroAttributes = CountZeroAttributes();
        // Three attributes at 0 means Dead; two at 0, or End at 0 in Stun mode, means Unconscious.
        if (zeroAttributes == 3)
        {
            _characterStates.text = "Character State:\nDead";
        }
        else if (zeroAttributes == 2 || (CurrentMode == CombatDamageMode.Stun && EndAttribute.RawValue == 0))
        {
            _characterStates.text = "Character State:\nUnconscious";
        }
        else
        {
            _characterStates.text = "Character State:\nNormal";
        }
    }

    private void SetupForMode(CombatDamageMode mode)
    {
        CurrentMode = mode;
        // Radiation hides all four modifiers and keeps their values, since none of the branches
        // below runs in that mode.
        bool isRadiation = mode == CombatDamageMode.Radiation;
        _damageModifier.gameObject.SetActive(!isRadiation);
        _pierceModifier.gameObject.SetActive(!isRadiation);
        _coverModifier.gameObject.SetActive(!isRadiation);
        _armorModifier.gameObject.SetActive(!isRadiation);
        Character rawCharacter = DataModel.Character.rawCharacter;
        // Without a loaded character each protection reads as 0.
        int kineticProtection = rawCharacter?.getArmorProtection(DamageType.Kinetic) ?? 0;
        int radiationProtection = rawCharacter?.getArmorProtection(DamageType.Radiation) ?? 0;
        int energyProtection = rawCharacter?.getArmorProtection(DamageType.Energy) ?? 0;
        // Every non-radiation mode enables damage input; ArmorPierce alone enables pierce, and the
        // rest reset pierce to 0 and lock it. Armour is preloaded from kinetic protection for
        // Standard, Stun and ArmorPierce and from energy protection for Energy.
        if (!isRadiation)
        {
            if (mode == CombatDamageMode.ArmorPierce)
            {
                _damageModifier.SetDisabled(disabled: false);
                _pierceModifier.SetDisabled(disabled: false);
                _coverModifier.SetDisabled(disabled: false);
                _armorModifier.SetDisabled(disabled: false);
                _armorModifier.Value.RawValue = kineticProtection;
            }
            else if (mode == CombatDamageMode.Laser)
            {
                _damageModifier.SetDisabled(disabled: false);
                _pierceModifier.Value.RawValue = 0;
                _pierceModifier.SetDisabled(disabled: true);
                _coverModifier.SetDisabled(disabled: false);
                _armorModifier.SetDisabled(disabled: false);
                // Laser mode takes its armour from the protection against Radiation (the engine's
                // laser protection, e.g. Reflec's), not from Energy.
                _armorModifier.Value.RawValue = radiationProtection;
            }
            else if (mode == CombatDamageMode.Energy)
            {
                _damageModifier.SetDisabled(disabled: false);
                _pierceModifier.Value.RawValue = 0;
                _pierceModifier.SetDisabled(disabled: true);
                _coverModifier.SetDisabled(disabled: false);
                _armorModifier.SetDisabled(disabled: false);
                _armorModifier.Value.RawValue = energyProtection;
            }
            else if (mode == CombatDamageMode.Stun)
            {
                _damageModifier.SetDisabled(disabled: false);
                _pierceModifier.Value.RawValue = 0;
                _pierceModifier.SetDisabled(disabled: true);
                _coverModifier.SetDisabled(disabled: false);
                _armorModifier.SetDisabled(disabled: false);
                _armorModifier.Value.RawValue = kineticProtection;
            }
            else if (mode == CombatDamageMode.Psionic)
            {
                // Psionic damage ignores cover and armour: both are zeroed and locked along with
                // pierce.
                _damageModifier.SetDisabled(disabled: false);
                _pierceModifier.Value.RawValue = 0;
                _pierceModifier.SetDisabled(disabled: true);
                _coverModifier.Value.RawValue = 0;
                _coverModifier.SetDisabled(disabled: true);
                _armorModifier.Value.RawValue = 0;
                _armorModifier.SetDisabled(disabled: true);
            }
            else if (mode == CombatDamageMode.Standard)
            {
                _damageModifier.SetDisabled(disabled: false);
                _pierceModifier.Value.RawValue = 0;
                _pierceModifier.SetDisabled(disabled: true);
                _coverModifier.SetDisabled(disabled: false);
                _armorModifier.SetDisabled(disabled: false);
                _armorModifier.Value.RawValue = kineticProtection;
            }
        }

        // Only the state label is refreshed here; RawValue and the spread are not recomputed until
        // the next UpdateView.
        CheckStates();
    }
}
