/*
 * Runs a skill-check panel. Setup stores the skill, attribute list and an optional action
 * modifier, resets the roll and difficulty and calls UpdateView. UpdateView picks a skill level,
 * falling back to Jack of All Trades, and reads the difficulty toggle. It then fills up to four
 * equipment bonus rows and sums the enabled ones, and works out the roll result and effect from
 * the last roll through RollModifier. Bane and boon toggles come from BaneBoonCalculator, but only
 * when the equipment or attribute changed since the last pass. Toggling a bonus row or a
 * difficulty calls UpdateView again, and the slot counter is shared state across the bonus
 * helpers.
 */
using UnityEngine;
using UnityEngine.UI;
using com.torbelio.Traveller.DataModel.Equipment;
using com.torbelio.DCS.UI;
using System.Collections;
using System.Collections.Generic;
using com.torbelio.Traveller.DataModel;
using System.Linq;
using com.torbelio.Traveller.DataModel.CharacterCreation.Rolling;

public class SkillRollingPanelVC : RollingBaseVC
{
    [SerializeField] private SkillInfoVC _skillInfo;
    [SerializeField] private GameObject _actionModifierObject;
    [SerializeField] protected ColoredValueTextVC _actionModifier;
    [SerializeField] private Text _difficultyTitle;
    [SerializeField] private ToggleGroup _difficultyToggles;
    [SerializeField] private Toggle _defaultDifficulty;
    [SerializeField] protected ColoredValueTextVC _effectValue;
    [SerializeField] private ColoredValueTextVC _equipmentTotalBonus;
    /// <summary>
    /// The code writes to indices 0 to 3, so the list needs at least four entries.
    /// </summary>
    [SerializeField] private List<SkillRollingEquipmentBonusVC> _equipmentBonuses;

    /// <summary>
    /// Equipment and attribute from the last bane/boon evaluation. UpdateView compares against them
    /// to decide whether to recalculate.
    /// </summary>
    protected IEquipment previousEquipment;
    protected Attr previousAttribute;
    protected SkillDM _selectedSkill;
    protected EquipmentDM _targetEquipment;
    /// <summary>
    /// Index of the next free bonus row. CalculateEquipmentBonuses resets it to 0, and each helper
    /// that fills a row advances it, up to 4.
    /// </summary>
    private int slot;
    /// <summary>
    /// Forces the bane/boon toggles to be set on the first UpdateView after Setup.
    /// </summary>
    public bool firstTimeThrough = true;

    public void Setup(SkillDM selectedSkill, AttributeListVC attributeList, int? actionModifier = null)
    {
        // Reset so the new skill always gets a fresh bane/boon evaluation.
        firstTimeThrough = true;
        _selectedSkill = selectedSkill;
        _attributeList = attributeList;
        _attributeList.SetOnPointerDownCallback(OnPointerDown);
        _attribute.Setup(_selectedSkill.attribute);
        _attributeList.EnableDraggableAttributes(true);

        // Without an action modifier the row is hidden and its value is zeroed, so it adds nothing
        // in RollModifier.
        if (actionModifier != null)
        {
            _actionModifierObject.SetActive(true);
            _actionModifier.RawValue = actionModifier.Value;

        }
        else
        {
            _actionModifierObject.SetActive(false);
            _actionModifier.RawValue = 0;
        }

        ResetValues();

        UpdateView();

    }

    protected virtual void ResetValues()
    {
        _arbitraryModifier.RawValue = 0;
        ResetDice();
        _lastRoll = null;
        _rollResult.RawValue = 0;
        _effectValue.RawValue = 0;
        // Uses a coroutine so the difficulty reset happens at the end of the current frame, not
        // right away.
        StartCoroutine(Delayed());
    }

    IEnumerator Delayed()
    {
        yield return new WaitForEndOfFrame();
        // Turns every difficulty toggle off with notification and then selects the default one, so
        // each check starts at the default difficulty.
        _difficultyToggles.SetAllTogglesOff(true);
        _defaultDifficulty.isOn = true;
    }

    public override void UpdateView()
    {
        base.UpdateView();

        // With no skill chosen, only the base view is updated.
        if (_selectedSkill == null) return;
        // A missing Jack of All Trades skill counts as -3, so the untrained fallback below is not
        // used.
        int? jackOfAllTradesValue = DataModel.Character.JackOfAllTradesSkill == null ? -3 : DataModel.Character.JackOfAllTradesSkill.Level;
        int skillValue = -3;  //NULL LEVEL VALUE (FOR AGE PURPOSES) IS THE SAME AS COTE (-3)
        Log.Debug("SelectedSkill: {0}, jackOfAllTradesValue: {1}", _selectedSkill, jackOfAllTradesValue);
        // An untrained skill (Level null) uses Jack of All Trades when its level is above 0. Level
        // 1 gives 1 - 3 = -2, and the Jack of All Trades skill is shown in place of the selected
        // one.
        if (_selectedSkill != null && !_selectedSkill.IsJackOfAllTrades && _selectedSkill.Level == null && jackOfAllTradesValue > 0)
        {
            _skillInfo.Display(DataModel.Character.JackOfAllTradesSkill);
            skillValue = jackOfAllTradesValue.Value - 3;
        }
        else
        {
            _skillInfo.Display(_selectedSkill);
            if (_selectedSkill != null && _selectedSkill.Level != null)
                skillValue = _selectedSkill.Level ?? skillValue;
        }

        // Falls back to the default toggle when none is active.
        var difficulty = SelectedDifficulty();
        _difficultyTitle.text = difficulty.Title;
        // Runs before the result and effect are worked out, because RollModifier reads _equipmentTotalBonus.
        _equipmentTotalBonus.RawValue = CalculateEquipmentBonuses(_selectedSkill.title, skillValue, difficulty.Value, DataModel.Character.FindAttribute(_attribute.Type).RawAttribute);

        if (_lastRoll != null)
            _effectValue.RawValue = (_rollResult.RawValue = _lastRoll.Result + RollModifier()) - difficulty.Value;
        else
            _effectValue.RawValue = 0;


        // Recalculates the bane/boon only on the first pass, when the target equipment's Id
        // differs from the last one, or when the attribute changed. Otherwise toggles the user set
        // by hand are left alone between updates.
        if (firstTimeThrough || (_targetEquipment != null && (previousEquipment == null || !previousEquipment.Id.Equals(_targetEquipment.rawData.Id))) || (_attribute != null && previousAttribute == default(Attr)) || _attribute.Type != previousAttribute)
        {
            // The talent name comes first, then the skill name, and an empty string when there is
            // neither.
            var skillUsed = (_selectedSkill.rawTalent != null ? _selectedSkill.rawTalent.Name : (_selectedSkill.rawSkill != null ? _selectedSkill.rawSkill.Name : ""));
            var mod =BaneBoonCalculator.calculate(_targetEquipment != null ? _targetEquipment.rawData : null, DataModel.Character.rawCharacter, skillUsed, _attribute.Type.ToString(), true);
            if (mod.baneBoonBonus.Equals(BaneBoonBonus.Bane))
                _baneToggle.isOn = true;
            else if (mod.baneBoonBonus.Equals(BaneBoonBonus.Boon))
                _boonToggle.isOn = true;
            else
            {
                _baneToggle.isOn = false;
                _boonToggle.isOn = false;
            }
            // The toggle labels carry the calculator's details when there are any and fall back to
            // plain "BANE" or "BOON".
            if (!string.IsNullOrEmpty(mod.baneDetails)) _baneToggle.GetComponentInChildren<Text>().text = ("BANE: " + mod.baneDetails);
            else _baneToggle.GetComponentInChildren<Text>().text = "BANE";
            if (!string.IsNullOrEmpty(mod.boonDetails)) _boonToggle.GetComponentInChildren<Text>().text = ("BOON: " + mod.boonDetails);
            else _boonToggle.GetComponentInChildren<Text>().text = "BOON";
            // Stores what was just evaluated, for the change check on the next pass.
            previousEquipment = _targetEquipment == null ? null : _targetEquipment.rawData;
            firstTimeThrough = false;
            previousAttribute = _attribute.Type;
        }
    }

    SkillRollingDifficultyButtonVC SelectedDifficulty()
    {
        Toggle difficultyToggle = X_UnityUI.ActiveToggle(_difficultyToggles);
        if (difficultyToggle == null)
            difficultyToggle = _defaultDifficulty;
        return difficultyToggle.GetComponent<SkillRollingDifficultyButtonVC>();
    }

    /// <summary>
    /// Returns the summed bonus from the equipment rows that are switched on and fills at most 4
    /// bonus slots in order. Powered armour holding the used equipment is counted through its
    /// subcomponents, in the same pass.
    /// </summary>
    private int CalculateEquipmentBonuses(string skillName, int characterSkillLevel, int difficulty, Attribute attribute, List<EquipmentDM> equipmentList = null)
    {
        // Rows are filled in this order: required-skill penalty, psi targeting, P-HUD, bulky,
        // smart, the used item's subcomponents, the used item itself, then the remaining
        // equipment. Once four rows are filled, later bonuses are dropped.
        slot = 0;
        Debug.Log("CALCULATE EQUIPMENT BONUSES:  skillname [" + skillName + "]\t charSkillLevel [" + characterSkillLevel + "]\tdifficulty [" + difficulty + "]\t Attribute: [" + attribute + "]");
        // A caller-supplied list may be changed below by removing entries and adding
        // subcomponents.
        List<EquipmentDM> allEquipment = equipmentList == null ? DataModel.Character.InventoryEquipped() : equipmentList;
        EquipmentDM equipmentBeingUsed = _targetEquipment;
        if (_selectedSkill == null) return 0;
        int totalBonus = 0;

        if (DataModel.Character.rawCharacter.Equipped.Any(eq => eq.hasRequiredSkill()) && slot == 0)
        {
            var character = DataModel.Character.rawCharacter;
            var requiredSkillEquipment = DataModel.Character.rawCharacter.Equipped.Where(e => e.hasRequiredSkill());
            int requiredSkillBonus = 0;
            foreach (var eq in requiredSkillEquipment)
            {
                var skill_required = eq.getRequiredSkill();
                // A skill the character does not have counts as level -1.
                var skill_level_possessed = character.hasSkill(skill_required) ? DataModel.Character.rawCharacter.getSkill(skill_required).Level : -1;
                var skill_level_bonus = character.Equipped.Sum(e => e.BonusProvided(skill_required, difficulty, skill_level_possessed, attribute));

                // Only shortfalls count, and each required item is capped at 0. With level -1, no
                // bonus and required level 1, the penalty is -2. With level 2 against required 1
                // it adds nothing.
                requiredSkillBonus += Mathf.Min(0, (skill_level_possessed + skill_level_bonus) - eq.getRequiredSkillLevel());
            }
            if (requiredSkillBonus < 0)
            {
                // The penalty is shown as a made-up equipment row, so the user can switch it off
                // like any other bonus.
                totalBonus += createEquipmentToRepresentModifier("Lack Required Skill(s)", requiredSkillBonus, skillName, difficulty, characterSkillLevel, attribute);
            }
        }

        // The psi, targeting, trait and weapon handling below only applies when a specific item is
        // being used.
        if (equipmentBeingUsed != null)//USING A WEAPON OR OTHER EQUIPMENT
        {
            // MARTIAL ARTS
            if (DataModel.Character.rawCharacter.Equipped.Any(e => e.Id.ToString() == "a8510ddd-b35c-4c44-9e92-8682f9c7b0bf") && DataModel.Character.rawCharacter.getAttributes().Any(a => a.Name.ToLowerInvariant().Contains("psi")) && DataModel.Character.rawCharacter.getAttribute("psi").Modifier > 0)
            {
                var psionicModification = DataModel.Character.rawCharacter.getAttribute("psi").Modifier;
                totalBonus += createEquipmentToRepresentModifier("Psi-Enhncd Trgtng", psionicModification, skillName, difficulty, characterSkillLevel, attribute);

            }

            if (equipmentBeingUsed.rawData is IWeapon) //TARGETING BONUSES
            {
                if ((equipmentBeingUsed.rawData as IWeapon).Options.Any(o => o.Id.ToString() == "953f4ffb-0663-43b0-9431-404d39abf672")) //Gyro-RAVS
                {
                    // The P-HUD bonus of +1 needs a weapon option with a fixed Id and an equipped
                    // item whose name contains "personal heads".
                    if (DataModel.Character.rawCharacter.Equipped.Any(e => e.OriginalName.ToLowerInvariant().Contains("personal heads")))
                    {
                        totalBonus += createEquipmentToRepresentModifier("*P-HUD", 1, skillName, difficulty, characterSkillLevel, attribute);
                    }
                }
            }
            if (equipmentBeingUsed.rawData.hasTrait("Bulky") || equipmentBeingUsed.rawData.hasTrait("Very Bulky")) //WEAPON RELATED
            {
                var strMOD = DataModel.Character.rawCharacter.getAttribute("str").Modifier;
                // Very Bulky takes 2 from the strength modifier and Bulky takes 1. Strength
                // modifier 0 with Very Bulky gives a -2 row. Modifier 1 with Bulky gives 0, and no
                // row is added.
                var bulkyModifier = equipmentBeingUsed.rawData.hasTrait("Very Bulky") ? 2 : 1;
                var name = bulkyModifier == 2 ? "*Very Bulky" : "*Bulky";
                var modCalculation = strMOD - bulkyModifier;
                if (modCalculation < 0)
                {
                    totalBonus += createEquipmentToRepresentModifier(name, modCalculation, skillName, difficulty, characterSkillLevel, attribute);
                }
            }
            if (equipmentBeingUsed.rawData.hasTrait("Smart"))
            {
                var name = "*Smart ";
                totalBonus += createEquipmentToRepresentModifier(name, 1, skillName, difficulty, characterSkillLevel, attribute);
            }



            //CALCULATE MWS/POWERED ARMOR (OR TRANSPORT DEVICE WITH STRENGTH) BONUSES
            if (!allEquipment.Any(e => e.rawData.InstanceID.Equals(equipmentBeingUsed.rawData.InstanceID) && e.rawData.Id.Equals(equipmentBeingUsed.rawData.Id)))
            {
                // Used equipment that is not in the equipped list is taken to be part of powered
                // armour, so that armour's subcomponents are counted in its place and the armour
                // itself is dropped from the main pass.
                var sameTypeMWS = allEquipment.Where(e => e.rawData is PoweredArmor).FirstOrDefault();
                if (sameTypeMWS != null)
                {
                    // Only the first PoweredArmor found is swapped for its subcomponents.
                    allEquipment.Remove(sameTypeMWS);
                    allEquipment.AddRange(sameTypeMWS.Subcomponents());//CALCULATE OTHER MWS BONUSES
                }
            }
            // The used item is taken out of the main pass so it is not counted twice. Its
            // subcomponents get rows prefixed with "*".
            if (allEquipment.Any(edm => edm.rawData.InstanceID.Equals(equipmentBeingUsed.rawData.InstanceID) && edm.rawData.Id.Equals(equipmentBeingUsed.rawData.Id))) //REMOVE equipmentBeingUsed (if they are in the list)
            {
                allEquipment.Remove(allEquipment.Where(e => e.rawData.InstanceID.Equals(equipmentBeingUsed.rawData.InstanceID)).First());  //remove the weapon          
                if (equipmentBeingUsed.Subcomponents() != null && equipmentBeingUsed.Subcomponents().Count > 0) //CALCULATE SUBCOMPONENT BONUSES
                {
                    totalBonus += calculateEquipmentBonuseAndFillSlots(equipmentBeingUsed.Subcomponents(), skillName, difficulty, characterSkillLevel, attribute, "*");
                }

                //CALCULATE BONUS FROM WEAPON ITSELF (it might choose a subcomponent optionally)
                var weaponMod = equipmentBeingUsed.rawData.BonusProvided(skillName, difficulty, characterSkillLevel, attribute);
                var subcomponentMod = equipmentBeingUsed.Subcomponents().Select(e => e.rawData.BonusProvided(skillName, difficulty, characterSkillLevel, attribute)).Sum();
                // The weapon only counts when it gives more than its subcomponents together. Its
                // slot shows and adds the difference, on top of the subcomponents' own slots.
                if (subcomponentMod < weaponMod)
                {
                    if (slot < 4)
                    {
                        // A weapon giving 3 with subcomponents giving 1 in total fills a row
                        // showing 2.
                        var diff = weaponMod - subcomponentMod;
                        _equipmentBonuses[slot].Setup(equipmentBeingUsed.Name, diff, OnEquipmentToggle);
                        // The row is filled even when it is switched off, but only an enabled row
                        // adds to the total.
                        if (_equipmentBonuses[slot].IsOn()) totalBonus += diff;
                        slot++;
                    }
                }
            }
            //REMOVE OTHER WEAPONS
            if (equipmentBeingUsed.rawData is IWeapon && allEquipment.Where(e => e.rawData is IWeapon).FirstOrDefault() != null)
            {
                allEquipment = allEquipment.Where(e => !(e.rawData is IWeapon)).ToList();
            }
        }
        //CALCULATE EQUIPMENT BONUSES
        totalBonus += calculateEquipmentBonuseAndFillSlots(allEquipment, skillName, difficulty, characterSkillLevel, attribute);

        // Rows left unused by this pass are switched off so they show no stale bonus.
        for (int i = slot; i < 4; i++)
        {
            _equipmentBonuses[i].TurnOff();
        }
        return totalBonus;
    }


    /// <summary>
    /// Builds a throwaway Equipment that modifies the attribute's task by the given amount and
    /// passes it through the normal row-filling. The return is 0 when its BonusProvided gives 0,
    /// the rows are full or the row is switched off.
    /// </summary>
    public int createEquipmentToRepresentModifier(string name, int modifier, string skillName, int difficulty, int characterSkillLevel, Attribute attribute)
    {
        var equipment = new Equipment(name);
        equipment.AddTaskToModify(attribute.Name, modifier);
        var equipmentDM = EquipmentDM.Create(equipment);
        return calculateEquipmentBonuseAndFillSlots(new List<EquipmentDM>() { equipmentDM }, skillName, difficulty, characterSkillLevel, attribute);
    }

    private int calculateEquipmentBonuseAndFillSlots(List<EquipmentDM> allEquipment, string skillName, int difficulty, int characterSkillLevel, Attribute attribute, string prependToName = "")
    {
        var totalBonus = 0;
        // Stops once four rows are filled. Items giving 0 take no row, so zero-bonus items never
        // use up a slot.
        for (int i = 0; i < allEquipment.Count && slot < 4; i++)
        {
            //FIND HOW MUCH EACH PIECE OF EQUIPMENT CAN GIVE TO THE SKILL
            var bonus = allEquipment[i].rawData.BonusProvided(skillName, difficulty, characterSkillLevel, attribute);
            if (bonus != 0)
            {
                // The prefix marks rows that come from subcomponents.
                _equipmentBonuses[slot].Setup(prependToName + allEquipment[i].Name, bonus, OnEquipmentToggle);
                if (_equipmentBonuses[slot].IsOn()) totalBonus += bonus;
                slot++;
                if (slot >= 4) break;
            }
        }
        return totalBonus;
    }

    protected override int RollModifier()
    {
        // Adds the action modifier, the arbitrary modifier and the skill modifier, then the
        // attribute modifier unless the attribute is Non, then the total of the enabled equipment
        // rows.
        int modifier = _actionModifier.RawValue + _arbitraryModifier.RawValue + _skillInfo.Modifier.RawValue;

        if (_attribute.Type != Attr.Non)
            modifier += DataModel.Character.FindAttribute(_attribute.Type).Modifier;

        modifier += _equipmentTotalBonus.RawValue;

        return modifier;
    }

    /// <summary>
    /// Each row reads its IsOn state while the rows are filled, so recomputing the whole view
    /// brings the total in line with the toggle.
    /// </summary>
    void OnEquipmentToggle()
    {
        UpdateView();
    }

    public void OnDifficultyToggles()
    {
        Toggle difficultyToggle = X_UnityUI.ActiveToggle(_difficultyToggles);
        // Events where no difficulty toggle is active are ignored, which leaves the view
        // unchanged.
        if (difficultyToggle != null && difficultyToggle.isOn)
            UpdateView();
    }
}
