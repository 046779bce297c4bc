/*
 * Shows one attribute as an editable row. Edits are kept as two pending offsets, one on the base
 * value and one on the injury. UpdateView previews them without touching the model, and Save
 * writes them into the AttributeDM. Enabling the row resets both offsets and sets up the
 * optional-attribute toggle. Unlike the offsets, that toggle writes to the model as soon as it
 * changes. The damage button opens the damage window, and its callback turns the chosen total
 * damage back into an offset.
 */
using com.torbelio.DCS.UI;
using com.torbelio.Traveller.utility;
using UnityEngine;
using UnityEngine.UI;

public class EditableAttributeVC : AttributeVC
{
    [SerializeField] ColoredValueTextVC _totalDamage;
    [SerializeField] ColoredValueTextVC _totalBonus;
    [SerializeField] Toggle  _toggle;
    [SerializeField] Image _disabledMask;

    /// <summary>
    /// Pending change to BaseValue. OnPlusMinusBtns keeps base plus this value within 0..99.
    /// </summary>
    int valueAdjustment;
    /// <summary>
    /// Pending change added to the model's Injury. It is set from the damage window's result.
    /// </summary>
    int damageAdjustment;
    /// <summary>
    /// Keeps the toggle listener from being added again on later enables.
    /// </summary>
    bool isInitialized;

    protected override void OnEnable() {
        base.OnEnable();

        valueAdjustment = 0;
        damageAdjustment = 0;

        AttributeDM attrib = DataModel.Character.FindAttribute(Type);
        // The toggle shows only for optional attributes and for attributes the character lacks.
        // Other attributes cannot be switched off here.
        _toggle.gameObject.SetActive(attrib == null || attrib.IsOptional);
        bool attrExists = attrib != null && attrib.IsEnabled;
        _toggle.isOn = attrExists;

        SetEnabled(attrExists);



        if (!isInitialized) {
            isInitialized = true;
            // Switching applies to the model at once, then refreshes the row.
            _toggle.onValueChanged.AddListener(delegate (bool isOn) {
                DataModel.Character.EnableOptionalAttribute(Type, isOn);
                SetEnabled(isOn);
                _disabledMask.gameObject.SetActive(!isOn);
                UpdateView();
            });
        }
    }

    void SetEnabled(bool isToBeEnabled) {
        _disabledMask.gameObject.SetActive(!isToBeEnabled);
        _totalBonus.gameObject.SetActive(isToBeEnabled);
        _totalDamage.gameObject.SetActive(isToBeEnabled);
        Modifier.gameObject.SetActive(isToBeEnabled);
        AttributeDM attrib = DataModel.Character.FindAttribute(Type);
        SlashedObject.gameObject.SetActive(attrib != null && attrib.IsInjured);
        Value.gameObject.SetActive(attrib != null && !attrib.IsInjured);
    }

    public void Save() {
        AttributeDM attribDm = DataModel.Character.FindAttribute(Type);
        if (attribDm != null) {
            // A missing attribute, such as an optional one that is off, saves nothing.
            int valueSum = attribDm.BaseValue + valueAdjustment;
            // The second argument is the new base minus total damage. Example: base 7, adjustment
            // +1, injury 2, damage adjustment 1 gives valueSum 8 and damageSum 8 - 3 = 5.
            int damageSum = valueSum - (RealDamage() + damageAdjustment);
            attribDm.Overwrite(valueSum, damageSum);
        }
    }

    public override void UpdateView() {
        SetFullName();

        AttributeDM attribDm = DataModel.Character.FindAttribute(Type);
        // An absent attribute shows as disabled, and no values are computed.
        if (attribDm == null) {
            SetEnabled(false);
            return;
        }

        // Inactive rows stop here, after the name and the absent case have been handled.
        if (!this.gameObject.activeSelf) {
            return;
        }
        int valueSum = (attribDm.BaseValue + valueAdjustment);
        // Base plus adjustment, minus injury and pending damage, plus augmentation, floored at 0.
        // Example: 8 - 2 - 1 + 1 = 6.
        int normalValue = Mathf.Max(0, valueSum - attribDm.Injury - damageAdjustment + attribDm.Augumentation);
        int tmpDamage = attribDm.Injury + damageAdjustment;
        int tmpBonus = attribDm.Augumentation;

        if (SlashedObject == null) {
            Value.text = normalValue.ToString();
        }
        else {
            // The "current/base" form is used only when damage or bonus is nonzero. Example: 6 and
            // "/8".
            if (tmpDamage != 0 || tmpBonus != 0) {
                Value.gameObject.SetActive(false);
                SlashedObject.SetActive(true);
                FirstSlashedValue.text = normalValue.ToString();
                SecondSlashedValue.text = "/" + valueSum;
             
            }
            else {
                SlashedObject.SetActive(false);
                Value.gameObject.SetActive(true);
                Value.text = normalValue.ToString();
            }
        }
        // The modifier comes from the displayed value, so pending edits change it too.
        RawModifier = AttributeDM.ModifierForValue(normalValue);
        Modifier.text = X_General.ToSignedString(RawModifier);

        _totalDamage.RawValue = RealDamage() + damageAdjustment;
        _totalBonus.RawValue = attribDm.Augumentation;

        UpdateColors();
    }

    public void OnPlusMinusBtns(bool increase) {
        AttributeDM attribDm = DataModel.Character.FindAttribute(Type);

        if (increase) {
            // The bound is checked on the adjusted sum, so a press at 99 or at 0 does nothing.
            if (attribDm.BaseValue + valueAdjustment < 99)
                valueAdjustment++;
        }
        else {
            if (attribDm.BaseValue + valueAdjustment > 0)
                valueAdjustment--;
        }

        UpdateView();
    }

    public void OnDamageBtn() {
       
        // The window opens at the total damage and reports back a new total, not a change.
        System.Action<ModalWindow> setup = delegate (ModalWindow window) {
            (window as AttributesDamageModalWindow).Setup(RealDamage() + damageAdjustment, OnDamageWindowApplied);
        };

        NavManager.ShowModalWindow(ModalID.ATTRIB_DMG, setup, ModalWindowMode.ON_TOP);
    }

    private void OnDamageWindowApplied(int newValue) {
        // Stores the difference from the model's injury. Example: injury 2 and a new total of 5
        // give damageAdjustment 3.
        damageAdjustment = newValue - RealDamage();
        UpdateView();
    }

    private int RealDamage() {
        return DataModel.Character.FindAttribute(Type).Injury;
    }

    protected override void UpdateColors() {
        AttributeDM attribDm = DataModel.Character.FindAttribute(Type);

        // Starts from TotalValue, applies the same pending offsets and augmentation, then floors
        // at 0.
        int normalValue = attribDm.TotalValue + valueAdjustment - damageAdjustment + attribDm.Augumentation;

        if (normalValue < 0) {
            normalValue = 0;
        }

        int damageValue = attribDm.Injury + damageAdjustment;

        // Rows whose toggle is hidden or off are colored from the bare base value, with zero
        // damage and bonus.
        if ( _toggle.gameObject.activeSelf && _toggle.isOn) {
            SetColors(normalValue, damageValue, attribDm.Augumentation);
        }
        else {
            SetColors(attribDm.BaseValue, 0, 0);
        }
    }

    /// <summary>
    /// Unknown types show the upper-cased enum name and log a warning.
    /// </summary>
    private void SetFullName() {
        if (Type == Attr.Str) {
            Abbreviature.text = "STRENGTH";
        }
        else if (Type == Attr.Dex) {
            Abbreviature.text = "DEXTERITY";
        }
        else if (Type == Attr.End) {
            Abbreviature.text = "ENDURANCE";
        }
        else if (Type == Attr.Int) {
            Abbreviature.text = "INTELLIGENCE";
        }
        else if (Type == Attr.Edu) {
            Abbreviature.text = "EDUCATION";
        }
        else if (Type == Attr.Soc) {
            Abbreviature.text = "SOCIAL";
        }
        else if (Type == Attr.Ter) {
            Abbreviature.text = "TERRITORY";
        }
        else if (Type == Attr.Cha) {
            Abbreviature.text = "CHARISMA";
        }
        else if (Type == Attr.Cst) {
            Abbreviature.text = "CASTE";
        }
        else if (Type == Attr.Psi) {
            Abbreviature.text = "PSIONIC";
        }
        else {
            Log.Warning("There is no full name for attribute of Type: " + Type);
            Abbreviature.text = Type.ToString().ToUpper();
        }
    }
}
