/*
 * Drives the combat panel for the character's current combat round. On enable it resumes the
 * newest stored round, or starts round 1 if none is stored. It then mirrors that round's stance,
 * major action and minor actions into toggles and switches, and writes them back through SaveRound
 * when disabled or when the round changes. All round changes go through NextRound, which saves the
 * round being left, derives the next one from it and redraws the ten numbered round switches. The
 * _block* flags are raised around toggle changes made by code so handlers ignore them, and a pool
 * of minor-count rings limits which actions can still be picked.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using _scripts.character_sheet.modal_windows.combat;
using System;
using System.Linq;
using DG.Tweening;
using com.torbelio.DCS.UI;

public class CombatPanelVC : UpdatableVC
{
    [SerializeField] private ColoredSelectableVC _healBtn;

    [SerializeField] private ColoredValueTextVC _initiativeValue;
    [SerializeField] private ColoredValueTextVC _actionModifierValue;
    [SerializeField] private ColoredValueTextVC _attackValue;

    [SerializeField] private ToggleGroup _majorGroup;

    [SerializeField] private List<CombatMajorActionSwitchVC> _majorSwitches;
    [SerializeField] private List<CombatMinorActionSwitchVC> _minorSwitches;

    [SerializeField] private List<RingToggleVC> _minorCounts;

    [SerializeField] private Toggle _standBtn;
    [SerializeField] private Toggle _crouchBtn;
    [SerializeField] private Toggle _lieProneBtn;

    [SerializeField] private ColoredSelectableVC _roundButton;

    [SerializeField] private ToggleGroup _roundGroup;
    [SerializeField] private List<CombatRoundSwitch> _roundSwitches;

    /// <summary>
    /// Round being shown and edited; it is null only before the first OnEnable or right after a
    /// reset, until NextRound replaces it.
    /// </summary>
    private com.torbelio.Traveller.DataModel.CombatRound _currentRound;

    /// <summary>
    /// Raised while this code itself sets toggles, so the matching handlers skip their work for
    /// that change.
    /// </summary>
    private bool _blockRoundToggles = false;
    private bool _blockStanceToggles = false;
    private bool _blockMajorSwitches = false;

    bool _cleanMode = false;
    /// <summary>
    /// True only inside LoadRound, so OnMajorActionWasToggled runs at once instead of after its
    /// short delay.
    /// </summary>
    bool _setupMode = false;

    protected override void Awake()
    {
        base.Awake();

        // Awake runs before OnEnable, so every switch has its panel before any round is loaded
        // into it.
        foreach (CombatMajorActionSwitchVC item in _majorSwitches)
        {
            item.Setup(this);
        }

        foreach (CombatMinorActionSwitchVC item in _minorSwitches)
        {
            item.Setup(this);
        }

    }

    protected override void OnEnable()
    {
        _blockRoundToggles = false;
        _blockStanceToggles = false;
        _blockMajorSwitches = false;

        // When no round is stored, _currentRound stays null and NextRound builds round 1 instead
        // of loading.
        _currentRound = DataModel.Character.CombatRounds().LastOrDefault();

        if (_currentRound == null)
        {
            NextRound();
        }
        else
        {
            LoadRound();
        }

        base.OnEnable();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // The round is saved first. Its switch is then cleared with the flag raised, so
        // OnRoundToggle ignores the change.
        SaveRound();
        _blockRoundToggles = true;
        _roundSwitches[CurrentSwitchIndex()].Toggle.isOn = false;
        _blockRoundToggles = false;

        Clean();
    }

    void Clean()
    {
        for (int i = 0; i < _roundSwitches.Count; i++)
        {
            // Switches are numbered by the decade of the current round. For round 23,
            // FloorToInt(22/10) is 2, so the switches read 21 to 30. For rounds 91 to 99 the tenth
            // switch would be 100 and shows X instead.
            int switchNumber = (1 + i) + Mathf.FloorToInt((_currentRound.number - 1) / 10f) * 10;
            _roundSwitches[i].Toggle.isOn = false;

            if (switchNumber < 100)
            {
                _roundSwitches[i].Number.text = "" + switchNumber;
            }
            else
            {
                _roundSwitches[i].Number.text = "X";
            }
        }

        _blockRoundToggles = true;
        // Re-checks the current round's switch without OnRoundToggle treating it as a pick.
        _roundSwitches[CurrentSwitchIndex()].Toggle.isOn = true;
        _blockRoundToggles = false;

        // A clean panel starts with every minor-count ring available again.
        foreach (RingToggleVC item in _minorCounts)
        {
            item.Toggle.gameObject.SetActive(true);
        }

        _blockMajorSwitches = true;
        _majorGroup.SetAllTogglesOff(true);
        _blockMajorSwitches = false;

        foreach (CombatMinorActionSwitchVC item in _minorSwitches)
        {
            item.Reset();
        }
    }

    void SaveRound()
    {
        if (_currentRound == null) { return; }

        // Each minor switch adds its type once per counted use, so two Aim clicks store Aim twice.
        // After that, every major toggle that is on is added.
        List<CombatMinorAction> minorActions = new List<CombatMinorAction>();
        foreach (CombatMinorActionSwitchVC switchVC in _minorSwitches)
        {
            int count = switchVC.Count();
            for (int i = 0; i < count; i++)
            {
                minorActions.Add(switchVC.Type);
            }
        }

        List<CombatMajorAction> majorActions = new List<CombatMajorAction>();
        foreach (CombatMajorActionSwitchVC switchVC in _majorSwitches)
        {
            if (switchVC.Toggle.isOn)
            {
                majorActions.Add(switchVC.Type);
            }
        }

        _currentRound.selectedActions = CombatConverter.ConvertActions(minorActions, majorActions);

        // Stance follows the first toggle that is on, in stand, crouch, lie-prone order. With none
        // on, the stored stance is left unchanged.
        if (_standBtn.isOn)
        {
            _currentRound.stance = com.torbelio.Traveller.DataModel.CombatStance.CStance_Stand;
        }
        else if (_crouchBtn.isOn)
        {
            _currentRound.stance = com.torbelio.Traveller.DataModel.CombatStance.CStance_Crouch;
        }
        else if (_lieProneBtn.isOn)
        {
            _currentRound.stance = com.torbelio.Traveller.DataModel.CombatStance.CStance_LieProne;
        }

        DataModel.Character.SaveCombatRound(_currentRound);
    }

    void LoadRound()
    {
        // Clean runs first, so the stored state is applied over a blank panel.
        Clean();

        _setupMode = true;

        _blockStanceToggles = true;
        if (_currentRound.stance == com.torbelio.Traveller.DataModel.CombatStance.CStance_Stand)
        {
            _standBtn.isOn = true;
        }
        else if (_currentRound.stance == com.torbelio.Traveller.DataModel.CombatStance.CStance_Crouch)
        {
            _crouchBtn.isOn = true;
        }
        if (_currentRound.stance == com.torbelio.Traveller.DataModel.CombatStance.CStance_LieProne)
        {
            _lieProneBtn.isOn = true;
        }
        _blockStanceToggles = false;

        _blockMajorSwitches = true;
        // Only the first stored major action is restored, and its toggle is set only if it is not
        // already on.
        List<CombatMajorAction> majorActions = CombatConverter.ConvertMajorActions(_currentRound.selectedActions);
        if (majorActions.Count > 0 && !FindMajorSwitch(majorActions[0]).Toggle.isOn)
        {
            FindMajorSwitch(majorActions[0]).Toggle.isOn = true;
        }
        _blockMajorSwitches = false;

        // Minor uses are rebuilt by clicking the matching switch once per stored entry, so each
        // count returns to its saved value.
        List<CombatMinorAction> minorActions = CombatConverter.ConvertMinorActions(_currentRound.selectedActions);
        foreach (CombatMinorAction type in minorActions)
        {
            FindMinorSwitch(type).OnClicked();
        }

        _setupMode = false;
    }

    void NextRound()
    {
        // The round being left is saved before it is replaced; on a null round SaveRound does
        // nothing.
        SaveRound();

        com.torbelio.Traveller.DataModel.CombatRound prevRound = _currentRound;
        _currentRound = new com.torbelio.Traveller.DataModel.CombatRound();
        if (prevRound != null)
        {
            // The new round takes the number plus one and carries over the action modifier and
            // initiative. saved_aim adds this round's Aim clicks: 1 saved plus 2 clicks gives 3.
            _currentRound.number = prevRound.number + 1;
            _currentRound.saved_aim = prevRound.saved_aim + FindMinorSwitch(CombatMinorAction.Aim).Count();
            _currentRound.action_modifier = prevRound.action_modifier;
            _currentRound.initiative = prevRound.initiative;

            // A hastened initiative loses the flag and 2 points of Effect when carried into the
            // next round.
            if (_currentRound.initiative.hastened)
            {
                _currentRound.initiative.hastened = false;
                _currentRound.initiative.Effect -= 2;
            }
        }
        else
        {
            // First round: number 1, standing, zero modifier and aim, and a fresh initiative.
            _currentRound.number = 1;
            _currentRound.action_modifier = 0;
            _currentRound.saved_aim = 0;
            _currentRound.stance = com.torbelio.Traveller.DataModel.CombatStance.CStance_Stand;
            CreateNewInitiative();
        }

        Clean();
        UpdateView();
    }

    void CreateNewInitiative()
    {
        _currentRound.initiative = new com.torbelio.Traveller.DataModel.Initiative();
        _currentRound.initiative.tacticsValue = 0;
        _currentRound.initiative.usedOwnTacticsSkill = false;
        _currentRound.initiative.hastened = false;
    }

    public override void UpdateView()
    {
        if (_currentRound == null)
        {
            return;
        }

        base.UpdateView();
        // Initiative shows its Effect only once a roll exists; until then it shows 0.
        if (_currentRound.initiative.roll != null) { _initiativeValue.RawValue = _currentRound.initiative.Effect; }
        else { _initiativeValue.RawValue = 0; }

        // Being hastened costs 1 on the shown modifier, so a stored -1 shows as -2.
        int mod = _currentRound.initiative.hastened ? -1 : 0;
        _actionModifierValue.RawValue = _currentRound.action_modifier + mod;

        // Attack value is the carried aim plus this round's Aim clicks. The Aim switch is given 6
        // minus saved aim to show as rings, so 2 saved aim leaves 4.
        _attackValue.RawValue = _currentRound.saved_aim + FindMinorSwitch(CombatMinorAction.Aim).Count();
        FindMinorSwitch(CombatMinorAction.Aim).ShowRings(6 - _currentRound.saved_aim);

        CheckHealButtonState();

        UpdateBlocks();
    }

    /// <summary>
    /// Shows the first hidden ring when increase is true, or hides the last shown ring otherwise.
    /// At most one ring changes per call, and nothing changes when no ring qualifies.
    /// </summary>
    public void IncreaseMinorSwitchCount(bool increase)
    {
        if (increase)
        {
            for (int i = 0; i < _minorCounts.Count; i++)
            {
                if (!_minorCounts[i].Toggle.gameObject.activeSelf)
                {
                    _minorCounts[i].Toggle.gameObject.SetActive(true);
                    UpdateBlocks();
                    break;
                }
            }
        }
        else
        {
            for (int i = _minorCounts.Count - 1; i >= 0; i--)
            {
                if (_minorCounts[i].Toggle.gameObject.activeSelf)
                {
                    _minorCounts[i].Toggle.gameObject.SetActive(false);
                    UpdateBlocks();
                    break;
                }
            }
        }

        UpdateView();
    }

    void UpdateBlocks()
    {
        // Free rings decide the blocks. With 3 free, everything opens. With 2, the majors open.
        // With 1, the majors block unless one is already picked, and the minors open. With 0, the
        // minors block. Other counts change nothing.
        int codesPerTurn = AvailableMinorCounts();
        if (codesPerTurn == 3)
        {
            BlockMajorSwitches(false);
            BlockMinorSwitches(false);
        }
        else if (codesPerTurn == 2)
        {
            BlockMajorSwitches(false);
        }
        else if (codesPerTurn == 1)
        {
            if (_majorGroup.ActiveToggle() == null)
            {
                BlockMajorSwitches(true);
            }

            BlockMinorSwitches(false);
        }
        else if (codesPerTurn == 0)
        {
            BlockMinorSwitches(true);
        }
    }

    int AvailableMinorCounts()
    {
        return _minorCounts.Count(item => item.Toggle.gameObject.activeSelf);
    }

    public bool HasSlotForMinorAction()
    {
        // True while fewer than three minor uses are counted across all minor switches.
        return CountMinorActions() < 3;
    }

    int CountMinorActions()
    {
        int count = 0;
        foreach (CombatMinorActionSwitchVC item in _minorSwitches)
        {
            count += item.Count();
        }

        return count;
    }

    void BlockMajorSwitches(bool block)
    {
        foreach (CombatMajorActionSwitchVC item in _majorSwitches)
        {
            item.Block(block);
        }
    }

    void BlockMinorSwitches(bool block)
    {
        foreach (CombatMinorActionSwitchVC item in _minorSwitches)
        {
            item.Block(block);
        }
    }

    CombatMinorActionSwitchVC FindMinorSwitch(CombatMinorAction actionType)
    {
        return _minorSwitches.Find(item => item.Type == actionType);
    }

    CombatMajorActionSwitchVC FindMajorSwitch(CombatMajorAction actionType)
    {
        return _majorSwitches.Find(item => item.Type == actionType);
    }

    int CurrentSwitchIndex()
    {
        // Position of the current round within its decade: round 23 gives 2, and round 30 gives 9.
        return (_currentRound.number - 1) % 10;
    }

    // EVENTS ==========================================================================================================

    public void OnRoundBtn()
    {
        // Rounds stop at 99; at that round the button does nothing.
        if (_currentRound.number < 99)
        {
            NextRound();
        }
    }

    public void OnResetRoundsBtn()
    {
        // Clearing _currentRound makes NextRound skip the save and build round 1.
        DataModel.Character.ResetCombat();
        _currentRound = null;
        NextRound();
        UpdateView();
    }

    public void OnRoundToggle(CombatRoundSwitch combatRoundSwitch)
    {
        // Acts only on a switch turning on, and not while code is setting it.
        if (combatRoundSwitch.Toggle.isOn && !_blockRoundToggles)
        {
            int leftNumber = _currentRound.number;
            com.torbelio.Traveller.DataModel.CombatRound leftRound = _currentRound;
            // Sets the number one below the picked round so that NextRound's +1 lands on it. In
            // round 23, the fifth switch gives 4 + 20 = 24, then 25. The round left, saved by
            // NextRound, gets its own number back. Only moving forward blinks the round button.
            _currentRound.number = _roundSwitches.IndexOf(combatRoundSwitch);
            _currentRound.number += Mathf.FloorToInt((leftNumber - 1) / 10f) * 10;

            NextRound();
            leftRound.number = leftNumber;
            if (leftNumber < _currentRound.number)
            {
                _roundButton.Blink();
            }
        }
    }

    public void OnMajorActionWasToggled(bool on)
    {
        // The work is wrapped so it can run at once in setup mode or after a delay otherwise.
        // ActiveToggle is read when it runs, not when the event fired.
        Action action = () =>
        {
            Toggle toggle = _majorGroup.ActiveToggle();

            int codesUsed = CountMinorActions();
            int codesAvailable = AvailableMinorCounts();

            // With no major action selected, two rings are given back.
            if (toggle == null)
            {
                IncreaseMinorSwitchCount(true);
                IncreaseMinorSwitchCount(true);
            }
            else if (on)
            {
                // Two rings are taken only when the free rings equal 3 minus the minor uses, for
                // example 1 use with 2 free.
                if (codesAvailable == 3 - codesUsed)
                {
                    IncreaseMinorSwitchCount(false);
                    IncreaseMinorSwitchCount(false);
                }

                // If the block flag is still raised at this point, it is cleared and no modal
                // opens.
                if (_blockMajorSwitches)
                {
                    _blockMajorSwitches = false;
                    return;
                }

                CombatMajorActionSwitchVC majorActionSwitch = toggle.GetComponent<CombatMajorActionSwitchVC>();
                // Attack and skill open roll modals seeded with the shown action modifier and
                // attack value; their close callbacks reset aim and modifier.
                if (majorActionSwitch.Type == CombatMajorAction.ATTACK)
                {
                    Action<ModalWindow> setup = (ModalWindow window) =>
                    {
                        (window as FFD_AttackWindow).Setup(_actionModifierValue.RawValue, _attackValue.RawValue, null, OnAttackModalClosed);
                    };

                    NavManager.ShowModalWindow(ModalID.ROLL_COMBAT_ATTACK, setup, ModalWindowMode.NEXT);
                }
                else if (majorActionSwitch.Type == CombatMajorAction.SKILL)
                {
                    Action<ModalWindow> setup = (ModalWindow window) =>
                    {
                        (window as SkillRollingModalWindow).SetupSelection(OnSkillModalClosed, _actionModifierValue.RawValue);
                    };

                    NavManager.ShowModalWindow(ModalID.COMBAT_USE_SKILL, setup, ModalWindowMode.NEXT);
                }
                else if (majorActionSwitch.Type == CombatMajorAction.EQUIPMENT || majorActionSwitch.Type == CombatMajorAction.MISC)
                {
                    // предметы и другие действия не имеют модификатора
                    _actionModifierValue.RawValue = 0;
                    _currentRound.action_modifier = 0;
                    UpdateView();
                }
            }
        };

        if (_setupMode)
        {
            action();
        }
        else
        {
            // The true argument makes the 0.1 second DOTween delay ignore Unity's time scale.
            DOVirtual.DelayedCall(0.1f, () => action(), true);
        }
    }

    public void OnInitiativeBtn()
    {
        // The modal gets the current round's initiative and refreshes the view through
        // OnInitiativeModalApplied when applied.
        Action<ModalWindow> setup = (ModalWindow window) =>
        {
            (window as CombatInitiativeRollModalWindow).Setup(_currentRound.initiative, OnInitiativeModalApplied);
        };

        NavManager.ShowModalWindow(ModalID.ROLL_COMBAT_INITIATIVE, setup, ModalWindowMode.NEXT);
    }

    void OnInitiativeModalApplied()
    {
        UpdateView();
    }

    void OnAttackModalClosed()
    {
        _attackValue.RawValue = 0;
        // saved_aim becomes minus this round's Aim clicks, so the shown attack value drops to 0: 2
        // clicks give -2, and -2 plus 2 is 0.
        _currentRound.saved_aim = -1 * FindMinorSwitch(CombatMinorAction.Aim).Count();
        _currentRound.action_modifier = 0;
        UpdateView();
    }

    void OnSkillModalClosed()
    {
        // A skill use spends the carried aim and the modifier.
        _currentRound.saved_aim = 0;
        _currentRound.action_modifier = 0;
        UpdateView();
    }

    public void OnTakeDamageBtn()
    {
        // CheckHealButtonState is passed as the callback, so the heal button is re-evaluated after
        // damage.
        Action<ModalWindow> setup = (window) => 
        {
            (window as CombatDamageModalWindow).Setup(CheckHealButtonState);
        };

        NavManager.ShowModalWindow(ModalID.COMBAT_TAKE_DMG, setup, ModalWindowMode.NEXT);
    }

    void CheckHealButtonState()
    {
        Attr[] attrsToHeal = { Attr.End, Attr.Str, Attr.Dex };

        int injuredAttributes = DataModel.Character.CountInjuredAttributes(attrsToHeal);

        // Heal is enabled only when End, Str or Dex is injured and the character is conscious.
        bool canHeal = injuredAttributes > 0 && DataModel.Character.States().Contains(com.torbelio.Traveller.DataModel.ManualHealthState.STATE_Conscious);
        _healBtn.SetDisabled(!canHeal);
    }

    public void OnHealBtn()
    {
        // Opens the healing modal in first-aid mode.
        Action<ModalWindow> setup = (window) =>
        {
            (window as HealingModalWindow).Setup(HealingMode.FirstAid, null);
        };

        NavManager.ShowModalWindow(ModalID.HEALING, setup, ModalWindowMode.NEXT);
    }

    public void OnStandCrouchLieProneBtns()
    {
        CombatMinorActionSwitchVC switchVC = FindMinorSwitch(CombatMinorAction.StandCrouchLieProne);
        // Only the first stance change in a round counts one StandCrouchLieProne minor use; later
        // changes, or changes made by code, add nothing.
        if (switchVC.Count() == 0 && !_blockStanceToggles)
        {
            switchVC.OnClicked();
        }
    }

    public void OnDodgeParryDiveBtns(bool diving)
    {
        // A dive forces lie-prone with the flag raised, so it does not count a stance minor use.
        if (diving)
        {
            _blockStanceToggles = true;
            _lieProneBtn.isOn = true;
            _blockStanceToggles = false;
        }

        // Every dodge, parry or dive lowers the round's action modifier by 1.
        _currentRound.action_modifier--;
        UpdateView();
    }
}
