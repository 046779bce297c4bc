/*
 * Lets the user roll initiative with Dex or Int, boon or bane, an arbitrary modifier, a tactics
 * value and an optional hasten bonus, and saves the result into an Initiative record. Setup
 * restores every input and replays the saved roll from that record. UpdateView shows the roll plus
 * RollModifier. OnApplyBtn writes the roll, the effect and the popover's tactics data back and
 * hands over to the modal window. The tactics popover reports its value through UpdateTacticsValue
 * and loads from the record the first time it is shown after each Setup.
 */
using _scripts.character_sheet.modal_windows.combat;
using _scripts.data_source.data_models;
using com.torbelio.DCS.UI;
using com.torbelio.Traveller;
using com.torbelio.Traveller.DataModel;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CombatInitiativeRollPanelVC : RollingBaseVC
{
    [SerializeField]
    private ColoredValueTextVC _tacticsModifierText;

    [SerializeField]
    private Toggle _hastenToggle;

    [SerializeField]
    private ColoredValueTextVC _hastenModifierText;

    [SerializeField]
    private ColoredValueTextVC _actionModifierText;

    [SerializeField]
    private CombatInitiativeRollModalWindow _window;

    [SerializeField]
    private CombatInitiativeRollTacticsPopoverVC _tacticsPopover;

    /// <summary>
    /// The record being edited; Setup must run before OnApplyBtn or OnShowTacticsPopover use it.
    /// </summary>
    private Initiative _initiative;

    private bool _blockHastenToggle;

    /// <summary>
    /// Makes the popover load from _initiative only on its first opening after Setup, so later
    /// openings keep the user's edits.
    /// </summary>
    private bool _openedTacticsPopoverOnce;

    /// <summary>
    /// Hastening costs an action: -1 while the hasten toggle is on, 0 otherwise.
    /// </summary>
    public int ActionModifier
    {
        get
        {
            if (!_hastenToggle.isOn)
            {
                return 0;
            }

            return -1;
        }
    }

    public void Setup(Initiative savedInitiative)
    {
        _initiative = savedInitiative;
        _openedTacticsPopoverOnce = false;
        _tacticsModifierText.RawValue = _initiative.tacticsValue;
        // A hastened initiative carries +2 to the roll.
        _hastenModifierText.RawValue = _initiative.hastened ? 2 : 0;
        _hastenToggle.isOn = _initiative.hastened;

        _tacticsPopover.gameObject.SetActive(false);
        if (savedInitiative.roll != null && savedInitiative.roll.setting != null)
        {
            // Any saved attribute name other than "Dex" restores as Int.
            if (savedInitiative.roll.setting.attribute.Name == "Dex")
            {
                _attribute.Setup(Attr.Dex);
            }
            else
            {
                _attribute.Setup(Attr.Int);
            }

            if (savedInitiative.roll.setting.rollType == RollType.Boon)
            {
                _boonToggle.isOn = true;
            }
            else if (savedInitiative.roll.setting.rollType == RollType.Bane)
            {
                _baneToggle.isOn = true;
            }
            else
            {
                _boonToggle.isOn = false;
                _baneToggle.isOn = false;
            }

            _arbitraryModifier.RawValue = savedInitiative.roll.setting.totalModifier;
            // The saved raw dice result is replayed, so the shown total is recomputed with the
            // current modifiers rather than rolled again.
            _lastRoll = new DiceRollFake(savedInitiative.roll.rawResult);
        }
        else
        {
            // With no saved roll, inputs go back to Dex, no boon or bane, a 0 modifier and an
            // empty result.
            _attribute.Setup(Attr.Dex);
            _boonToggle.isOn = false;
            _baneToggle.isOn = false;
            _arbitraryModifier.RawValue = 0;
            _rollResult.RawValue = 0;
            _lastRoll = null;
        }

        UpdateView();
    }

    public void OnApplyBtn()
    {
        // Hastened is taken from the +2 modifier text, not from the toggle. That text is set by
        // Setup from the saved initiative and by OnHastenModifierBtn.
        _initiative.hastened = _hastenModifierText.RawValue != 0;
        _initiative.tacticsValue = _tacticsModifierText.RawValue;
        RollParam rollParam = new RollParam();
        rollParam.totalModifier = _arbitraryModifier.RawValue;
        string name = ((_attribute.Type == Attr.Dex) ? "Dex" : "Int");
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

        // The stored roll keeps only the raw result and settings, while Effect adds RollModifier
        // to that result.
        _initiative.roll = new RollEffect(rollParam, _lastRoll.Result);
        _initiative.Effect = _lastRoll.Result + RollModifier();
        // Saves the popover's tactics state too before the window finishes the apply.
        _tacticsPopover.SaveValues(_initiative);
        _window.OnApplyBtn();
    }

    public override void UpdateView()
    {
        _actionModifierText.RawValue = ActionModifier;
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

    public void OnAttributeBtn()
    {
        if (_attribute.Type == Attr.Dex)
        {
            _attribute.Setup(Attr.Int);
        }
        else
        {
            _attribute.Setup(Attr.Dex);
        }

        UpdateView();
    }

    public void OnHastenModifierBtn()
    {
        // Keeps the +2 text in step with the toggle; OnApplyBtn reads hastened from this text.
        if (_hastenToggle.isOn)
        {
            _hastenModifierText.RawValue = 2;
        }
        else
        {
            _hastenModifierText.RawValue = 0;
        }

        UpdateView();
    }

    protected override int RollModifier()
    {
        // Example: tactics 1, attribute modifier +1, arbitrary 0 and hasten +2 give +4, so a roll
        // of 7 shows and saves 11.
        return _tacticsModifierText.RawValue + _attribute.RawModifier + _arbitraryModifier.RawValue + _hastenModifierText.RawValue;
    }

    public void UpdateTacticsValue(int value)
    {
        // Called from the tactics popover's apply; the new value enters RollModifier on the next
        // UpdateView.
        _tacticsModifierText.RawValue = value;
    }

    public void OnShowTacticsPopover()
    {
        _tacticsPopover.gameObject.SetActive(true);
        if (!_openedTacticsPopoverOnce)
        {
            _openedTacticsPopoverOnce = true;
            _tacticsPopover.Setup(_initiative);
        }
    }
}
