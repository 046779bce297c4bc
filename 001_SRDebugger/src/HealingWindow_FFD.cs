/*
 * Healing window that keeps its own copies of STR, END, DEX and a medical value, each with a
 * display and plus/minus buttons. Init resets all four to 0 and selects the method button whose
 * name matches the mode. A button click sets healingMode by comparing its name with the enum
 * names. Names that match no mode leave the current mode unchanged.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class HealingWindow_FFD : MonoBehaviour
{
    public HealingModalWindow managerLink;
    public ClickSet healingMethod;
    public HealingMode healingMode;

    public LocalAttribute str;
    public LocalAttribute end;
    public LocalAttribute dex;
    public LocalAttribute medical;

    public void Init(HealingMode mode)
    {

        // Passing null resets each attribute to value 0, floor 0 and ceiling 99.
        medical.Load(null);
        str.Load(null);
        end.Load(null);
        dex.Load(null);

        // The click set is indexed by the mode's enum name, so button names must match the
        // HealingMode names exactly.
        healingMethod.SetIndex(mode.ToString());

    }

    public void ClickHealingType(int _index, string _name ) {
        Debug.Log("Button: " + _name);
        if(_name == HealingMode.Brain.ToString() ) { healingMode = HealingMode.Brain; }
        if (_name == HealingMode.FirstAid.ToString()) { healingMode = HealingMode.FirstAid; }
        if (_name == HealingMode.MedicalCare.ToString()) { healingMode = HealingMode.MedicalCare; }
        if (_name == HealingMode.Natural.ToString()) { healingMode = HealingMode.Natural; }
        if (_name == HealingMode.Surgery.ToString()) { healingMode = HealingMode.Surgery; }
    }

    public void StrPlus() { str.Plus(); }
    public void StrMinus() { str.Minus(); }
    public void EndPlus() { end.Plus(); }
    public void EndMinus() { end.Minus(); }
    public void DexPlus() { dex.Plus(); }
    public void DexMinus() { dex.Minus(); }
    public void MedPlus() { medical.Plus(); }
    public void MedMinus() { medical.Minus(); }


    #region Classes

    /// <summary>
    /// Holds one editable value. It can move only between the value it was loaded with and max, so
    /// the buttons can raise it but never lower it below its starting point.
    /// </summary>
    [Serializable]
    public class LocalAttribute
    {
        public int currentValue;
        public int originalValue;
        public int max = 99;

        public Text display;
        public Button minus;
        public Button plus;

        public void SetValue(int _value) { currentValue = _value; }

        public void Plus()
        {
            // Example: originalValue 3 and max 5. Plus from 5 stays at 5, and Minus from 3 stays
            // at 3.
            currentValue = Mathf.Clamp(currentValue + 1, originalValue, max);
            display.text = currentValue.ToString();
        }
        public void Minus()
        {
            currentValue = Mathf.Clamp(currentValue - 1, originalValue, max);
            display.text = currentValue.ToString();
        }
        public void Load(com.torbelio.Traveller.DataModel.Attribute _attribute)
        {
            if (_attribute == null)
            {
                currentValue = 0;
                max = 99;
                originalValue = 0;
                display.text = currentValue.ToString();
            } else
            {
                currentValue = _attribute.Value;
                // The ceiling is the uninjured value, so the value can only be restored up to full
                // health.
                max = _attribute.UninjuredValue;
                originalValue = _attribute.Value;
                display.text = currentValue.ToString();
            }
        }
        /// <summary>
        /// Disable and Enable only switch the buttons' interactability. They do not change the
        /// value.
        /// </summary>
        public void Disable()
        {
            minus.interactable = false;
            plus.interactable = false;
        }
        public void Enable()
        {
            minus.interactable = true;
            plus.interactable = true;
        }

    }
    #endregion


}
