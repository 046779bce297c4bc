/*
 * Tactics popover for initiative. The user either types a tactics value into the modifier field or
 * rolls the Tactics skill with Int or Edu, in which case the roll total becomes that field's
 * value. _rollResult marks which case is active: pointing at _arbitraryModifier means a roll fills
 * the field, and null means a typed value. Setup loads this state from an Initiative, SaveValues
 * writes it back, and OnApplyBtn passes the field's value to the initiative panel's tactics
 * modifier.
 */
using _scripts.data_source.data_models;
using com.torbelio.DCS.UI;
using com.torbelio.Traveller;
using com.torbelio.Traveller.DataModel;
using _scripts.character_sheet.modal_windows.combat;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CombatInitiativeRollTacticsPopoverVC : RollingBaseVC
{
    [SerializeField]
    private CombatInitiativeRollPanelVC _panel;

    [SerializeField]
    private Text _skillName;

    [SerializeField]
    private ColoredValueTextVC _skillModifier;

    /// <summary>
    /// Empty overrides replace the base enable and disable handling, so showing or hiding the
    /// popover does not run it.
    /// </summary>
    protected override void OnEnable()
    {
    }

    protected override void OnDisable()
    {
    }

    public void Setup(Initiative savedInitiative)
    {
        if (savedInitiative.usedOwnTacticsSkill)
        {
            // A saved own roll restores Int if its attribute is named "Int", otherwise Edu.
            if (savedInitiative.ownTacticsRoll.setting.attribute.Name == "Int")
            {
                _attribute.Setup(Attr.Int);
            }
            else
            {
                _attribute.Setup(Attr.Edu);
            }

            if (savedInitiative.ownTacticsRoll.setting.rollType == RollType.Boon)
            {
                _boonToggle.isOn = true;
            }
            else if (savedInitiative.ownTacticsRoll.setting.rollType == RollType.Bane)
            {
                _baneToggle.isOn = true;
            }
            else
            {
                _boonToggle.isOn = false;
                _baneToggle.isOn = false;
            }

            // Points the result display at the modifier field, so the replayed tactics roll, with its
            // modifiers, appears as the tactics value.
            _rollResult = _arbitraryModifier;
            _lastRoll = new DiceRollFake(savedInitiative.ownTacticsRoll.rawResult);
        }
        else
        {
            _attribute.Setup(Attr.Int);
            _rollResult = null;
            _lastRoll = null;
            _arbitraryModifier.RawValue = savedInitiative.tacticsValue;
        }

        // Reads the sheet skill titled "Tactics" for the name, level text and the modifier used by
        // RollModifier.
        SkillDM sheetSkill = DataModel.Character.CategorySkills.Find((SkillDM skill) => skill.title == "Tactics");
        _skillName.text = sheetSkill.title.ToUpper() + " " + sheetSkill.LevelText;
        _skillModifier.RawValue = sheetSkill.Modifier;
        UpdateView();
    }

    public override void UpdateView()
    {
        if (_lastRoll != null)
        {
            if (_rollResult != null)
            {
                _rollResult.RawValue = _lastRoll.Result + RollModifier();
            }
        }
        else
        {
            ResetDice();
        }
    }

    public void SaveValues(Initiative saveTarget)
    {
        // A non-null result target means the field holds a roll total, so the roll and its effect
        // are saved along with the value.
        if (_rollResult != null)
        {
            saveTarget.usedOwnTacticsSkill = true;
            saveTarget.tacticsValue = _arbitraryModifier.RawValue;
            RollParam rollParam = new RollParam();
            string name = ((_attribute.Type == Attr.Int) ? "Int" : "Edu");
            rollParam.attribute = new com.torbelio.Traveller.DataModel.Attribute(name, 0);
            if (_boonToggle.isOn)
            {
                rollParam.rollType = RollType.Boon;
            }
            else if (_baneToggle.isOn)
            {
                rollParam.rollType = RollType.Bane;
            }
            else
            {
                rollParam.rollType = RollType.Standard;
            }

            saveTarget.ownTacticsRoll = new RollEffect(rollParam, _lastRoll.Result);
            saveTarget.tacticsEffect = _lastRoll.Result + RollModifier();
        }
        else
        {
            saveTarget.usedOwnTacticsSkill = false;
            saveTarget.tacticsValue = _arbitraryModifier.RawValue;
        }
    }

    public void OnApplyBtn()
    {
        _panel.UpdateTacticsValue(_arbitraryModifier.RawValue);
        OnCloseBtn();
    }

    public void OnCloseBtn()
    {
        gameObject.SetActive(false);
    }

    protected override void RollDice()
    {
        // Points the result at the modifier field before rolling, so the new total lands there.
        _rollResult = _arbitraryModifier;
        base.RollDice();
    }

    public void OnAttributeBtn()
    {
        // Switches between Int and Edu without refreshing, so a shown total changes only on the
        // next UpdateView.
        if (_attribute.Type == Attr.Int)
        {
            _attribute.Setup(Attr.Edu);
        }
        else
        {
            _attribute.Setup(Attr.Int);
        }
    }

    public override void OnArbitraryModifierBtns(bool increase)
    {
        // Changing the value by hand detaches the roll, so SaveValues treats the field as a typed
        // value.
        _rollResult = null;
        ResetDice();
        base.OnArbitraryModifierBtns(increase);
    }

    protected override int RollModifier()
    {
        // Example: Tactics modifier 1 and attribute modifier +1 give 1 + 1 - 8 = -6, so a roll of
        // 10 sets the tactics value to 4.
        return _skillModifier.RawValue + _attribute.RawModifier - 8;
    }
}
