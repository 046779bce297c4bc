/*
 * Runs a psi roll for a talent and an optional power under it. Setup fills the power dropdown,
 * computes a cost limit and selects a power; SetPower picks the range, SetRange sets range labels
 * and buttons, and SetCost turns power cost, range and the custom modifier into psi and health
 * costs and decides whether rolling is allowed. A finished roll locks those inputs through
 * EnableSetupRollParams; Finish then applies the costs, asking the damage panel to confirm any
 * health cost, and closes the window.
 */
using System;
using System.Collections.Generic;
using com.torbelio.DCS.UI;
using UnityEngine;
using UnityEngine.UI;

public class PsiRollPanelVC : UpdatableVC
{
     [SerializeField] private MultilabelButton _applyBtn;
     [SerializeField] private Button _cancelBtn;

     [SerializeField] private Dropdown _powerChoice;
     [SerializeField] private Image _dropdownArrow;

     [SerializeField] private AdjustableValueVC customCostModifier;

     [SerializeField] private Text _rangeDescriptionLabel;
     [SerializeField] private Text _rangeTitleLablel;
     [SerializeField] private Button _rangePlusBtn;
     [SerializeField] private Button _rangeMinusBtn;
     [SerializeField] private ColoredValueTextVC _psiCostField;
     [SerializeField] private ColoredValueTextVC _healthCostField;

     private AttributeDM attribute;

     private SkillDM talent;
     private SkillDM power;

     private ActionRange? selectedRange;

     private SkillInfoVC talentInfo;
     private RollResultPanel resultPanel;
     private RollPanel rollPanel;
     private DamagePanel damagePanel;

     private int costLimit;

     private const string undefinedPowerTitle = "custom power";

     private void Awake()
     {
          resultPanel = GetComponentInChildren<RollResultPanel>();
          talentInfo = GetComponentInChildren<SkillInfoVC>();
          rollPanel = GetComponentInChildren<RollPanel>();
          damagePanel = GetComponentInChildren<DamagePanel>();

          rollPanel.onRollDone += OnRollResultUpdated;
          _applyBtn.AddListener(delegate { Finish(true); });
          _cancelBtn.onClick.AddListener(delegate { Finish(false); });

          // Step the range by one in ActionRange.allRanges; SetRange and EnableSetupRollParams
          // keep these buttons non-interactable where the step would leave the array or no power
          // is selected.
          _rangePlusBtn.onClick.AddListener(delegate { SetRange(ActionRange.allRanges[selectedRange.Value.index + 1]); });
          _rangeMinusBtn.onClick.AddListener(delegate { SetRange(ActionRange.allRanges[selectedRange.Value.index - 1]); });

          _powerChoice.onValueChanged.AddListener( (index) => {SetPower(_powerChoice.options[index].text);} );
          customCostModifier.SetListner( (noMatter) => { SetCost(); });
     }

     public void Setup(SkillDM talentToRoll, SkillDM powerToRoll = null)
     {

          talent = talentToRoll;

          resultPanel.Reset();
          rollPanel.Reset();

          talentInfo.Display(talent);
          damagePanel.gameObject.SetActive(false);

          GetComponentInChildren<AttributeVC>().Setup(Attr.Psi);
          attribute = DataModel.Character.FindAttribute(Attr.Psi);

          rollPanel.SetModifiers(attribute.Modifier + talent.Modifier);

          SkillRollingEquipmentBonusVC[] modifiers = GetComponentsInChildren<SkillRollingEquipmentBonusVC>();
          foreach (SkillRollingEquipmentBonusVC modifier in modifiers)
          {
               modifier.TurnOff();
          }

          // Roll limit: the sum of the Psi, Str, End and Dex totals; SetCost allows rolling only
          // while the cost stays below it.
          costLimit = DataModel.Character.FindAttribute(Attr.Psi).TotalValue;
          costLimit += DataModel.Character.FindAttribute(Attr.Str).TotalValue;
          costLimit += DataModel.Character.FindAttribute(Attr.End).TotalValue;
          costLimit += DataModel.Character.FindAttribute(Attr.Dex).TotalValue;

          List<string> powerNames = new List<string>();
          // Add Defalt talent = 0
          powerNames.Add(undefinedPowerTitle);
          // Dropdown option 0 is the custom entry, then one option per child power in talent
          // order.
          foreach (SkillDM child in talent.children)
          {
               powerNames.Add(child.title);
          }
          _powerChoice.ClearOptions();
          _powerChoice.AddOptions(powerNames);

          if (powerToRoll != null) {
               SetPower(powerToRoll.title);
          }
          else {
               SetPower(undefinedPowerTitle);
          }

          _applyBtn.interactable = false;
          EnableSetupRollParams(true);
     }

     private void OnRollResultUpdated(int modifiedRollResult)
     {
          resultPanel.SetRollValue(modifiedRollResult);

          // Apply follows only whether a roll exists, and a roll locks the setup inputs while its
          // absence unlocks them.
          _applyBtn.interactable = rollPanel.IsRolled;

          EnableSetupRollParams(!rollPanel.IsRolled);
     }

     private void Finish(bool isToApplyResults)
     {
          if (!isToApplyResults) {
               DoFinish(false);
               return;
          }

          // With no health cost the results apply at once; otherwise the damage panel must confirm
          // first, and a decline only hides it, leaving this window open.
          if (_healthCostField.RawValue == 0) {
               DoFinish(true);
               return;
          }

          damagePanel.gameObject.SetActive(true);
          damagePanel.Set(_healthCostField.RawValue, DataModel.Character, (isApplied) => {
               if (isApplied) {
                    DoFinish(true);
               } else {
                    damagePanel.gameObject.SetActive(false);
               }
          });
     }

     private void DoFinish(bool isToApplyResults){
          if (isToApplyResults) {
               // Only the psi cost is applied here, as injury to the Psi attribute. The update
               // message is sent on cancel too.
               attribute.ApplyInjury(_psiCostField.RawValue);
          }
          GetComponent<ModalWindow>().CloseWindow();

          Hub.H.Send(new MsgDataModelWasUpdated());
     }


     public void SetPower(string powerName) {
          // Matching is case-insensitive by upper-casing both titles; the dropdown texts are set
          // directly to the upper-cased name, and no matching child, as with the custom entry,
          // means no power and no range.
          string powerNameUpCased = powerName.ToUpper();
          _powerChoice.itemText.text = powerNameUpCased;
          _powerChoice.captionText.text = powerNameUpCased;
          print("set power ["+ powerName + "] called");
          power = null;
          foreach (SkillDM child in talent.children) {
               if (child.title.ToUpper() == powerNameUpCased) {
                    power = child;
                    break;
               }
          }
          if (power == null) {
               SetRange(null);
          } else {
               SetRange(power.Range);
          }
     }

     private void SetRange(ActionRange? atValue)
     {
          // The range is stored and costs recomputed before the labels, so the cost reflects the
          // new range even when this returns early.
          selectedRange = atValue;
          SetCost();
          if (atValue == null)
          {
               _rangeDescriptionLabel.text = "";
               _rangeTitleLablel.text = "---";
               _rangeMinusBtn.enabled = false;
               _rangePlusBtn.enabled = false;
          }
          else
          {
               _rangeMinusBtn.enabled = true;
               _rangePlusBtn.enabled = true;
          }

          // Every call without a selected power ends here, after clearing the range labels and
          // buttons.
          if (power == null) {
               Log.Error("can't set range different than null if power is not selected");
               return;
          }

          ActionRange range = atValue.Value;
          _rangeMinusBtn.interactable = range.index > 0;

          // Plus stays available up to two steps past the power's base range and not past the last
          // range: with base index 1 it works at 1 and 2 and stops at 3. Minus works down to index
          // 0, even below the base.
          _rangePlusBtn.interactable = range.index - power.Range.index < 2 && range.index < ActionRange.allRanges.Length - 1;
          _rangeDescriptionLabel.text = range.description;
          _rangeTitleLablel.text = range.title.ToUpper();
     }

     private void SetCost()
     {
          // Cost starts as the custom modifier plus the power cost and doubles once per range step
          // beyond the power's base; ranges at or below the base add nothing. E.g. modifier 1,
          // cost 3, two steps out: (1 + 3) * 2 * 2 = 16.
          int rangeMultiplierOfCost = customCostModifier.Value;
          if (power != null) {
               rangeMultiplierOfCost += power.Cost;
               for (int index = Mathf.Max(0, selectedRange.Value.index - power.Range.index), addicionalFactor = 1; index > 0; index--, addicionalFactor *=2)
               {
                    rangeMultiplierOfCost *= 2;
               }
          }
          // Psi pays as much as its total allows and health pays the rest: a total of 10 against a
          // cost of 16 gives psi 10, health 6.
          int psiPointsCosted = Mathf.Min(attribute.TotalValue, rangeMultiplierOfCost);
          _psiCostField.RawValue = psiPointsCosted;
          int healthPointsCosted = Mathf.Max(0, rangeMultiplierOfCost - psiPointsCosted);
          _healthCostField.RawValue = healthPointsCosted;

          // Rolling needs a positive Psi total and a cost strictly below the limit; otherwise both
          // panels are disabled and Apply is off.
          bool isRollingApplicable = attribute.TotalValue > 0 && rangeMultiplierOfCost < costLimit;

          resultPanel.SetDisabled(!isRollingApplicable);

          _applyBtn.interactable = rollPanel.IsRolled & isRollingApplicable;
          rollPanel.SetDisabled(!isRollingApplicable);
     }

     private void EnableSetupRollParams(bool isToBeEnabled)
     {

          _powerChoice.interactable = isToBeEnabled;
          // The range buttons keep the limits SetRange gives the selected range.
          _rangePlusBtn.interactable = isToBeEnabled && power != null && selectedRange.Value.index - power.Range.index < 2 && selectedRange.Value.index < ActionRange.allRanges.Length - 1;
          _rangeMinusBtn.interactable = isToBeEnabled && power != null && selectedRange.Value.index > 0;
          _dropdownArrow.gameObject.SetActive(isToBeEnabled);
          customCostModifier.EnableModification(isToBeEnabled);
     }
}
