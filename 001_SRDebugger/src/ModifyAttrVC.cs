/*
 * Row for adjusting one attribute. The adjusted value can fall from the attribute's total down to
 * 0 but never rise above the total. Set binds an attribute and a change listener. The plus and
 * minus buttons and BlockFurtherDecrease then redraw the row. Every redraw except the one from
 * BlockFurtherDecrease notifies the listener. Awake must run before Set, because redrawing colours
 * the backgrounds that Awake looks up.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ModifyAttrVC : MonoBehaviour {
    [SerializeField]
    private Text _nameField;
    [SerializeField]
    private Text _actualValueField;
    [SerializeField]
    private Text _healthyValueField;
    [SerializeField]
    private  Text _modifierField;
    [SerializeField]
    private Button _plusBtn;
    [SerializeField]
    private Button _minusBtn;
    
    private Image titleBackground;
    private Image valueBackground;
    private Image modifierBackground;
    
    //Component, which instantiated this modify_attrs
    private UnityAction listener;
    
    private AttributeDM attribute;
    
    // Values ------------------------------->
    
    public int AdjustedValue { get; private set; }
    
    /// <summary>
    /// This is always zero or negative, because the plus button turns off once the adjusted value
    /// reaches the total. Example: total 8 and adjusted 6 give -2.
    /// </summary>
    public int Adjustment {
        get => AdjustedValue - attribute.TotalValue;
    }
    
    // Callbacks ------------------------------->
    
    public void Set(AttributeDM withAttribute, UnityAction onChange) {
        attribute = withAttribute;
        // The base value is shown as the healthy value, and the adjusted value starts at the
        // total.
        _healthyValueField.text = attribute.BaseValue.ToString();
        AdjustedValue = attribute.TotalValue;
        UpdateView();
        
        // The listener is stored after the first redraw, so the initial draw does not call the
        // newly passed listener.
        listener = onChange;
    }
    
    private bool isAllowedToDecrease = true;
    public void BlockFurtherDecrease(bool isToBeBlocked) {
        isAllowedToDecrease = !isToBeBlocked;
        // Redrawing without the listener keeps blocking from counting as a value change.
        UpdateView(false);
    }
    
    // View ------------------------------->
    
    private void Awake() {
        //Buttons
        _plusBtn.onClick.AddListener(() => {
            AdjustedValue++;
            UpdateView();
        });
        _minusBtn.onClick.AddListener(() => {
            AdjustedValue--;
            UpdateView();
        });
        
        //Backgrounds
        titleBackground = FindBackground(_nameField);
        valueBackground = FindBackground(_actualValueField);
        modifierBackground = FindBackground(_modifierField);
    }
    
    private Image FindBackground(Text forLabel) {
        // Getting image from the parent, because the whole row should be colored
        var background = forLabel.transform.parent.GetComponentInChildren<Image>();
        if (background == null) { Log.Error($"couldn't found background for {forLabel.gameObject.name} field"); }
        return background;
    }

    private void UpdateView(bool isToCallListener = true) {
        // Value Field
        _actualValueField.text = AdjustedValue.ToString();
        
        var modifiedByInjure = Adjustment < 0;
        
        // Header Field
        _nameField.text = Adjustment != 0
            ? $"{attribute.Type.ToString().ToUpper()} {Adjustment.ToString()}"
            : $"{attribute.Type.ToString().ToUpper()}";
        
        // Modifier Field
        _modifierField.text = AttributeDM.ModifierForValue(AdjustedValue).ToSignedString();
        
        // Buttons
        _minusBtn.interactable = AdjustedValue > 0 && isAllowedToDecrease;
        // Minus needs a value above 0 and no block. Plus is disabled once the value reaches the
        // attribute's total.
        _plusBtn.interactable = AdjustedValue < attribute.TotalValue;
        
        // In case when modified by injure, yellow. Otherwise - grey.
        titleBackground.color = UIColorValues.Color(
            modifiedByInjure ? UIColor.YELLOW : UIColor.LIGHT_GREY);
        
        // Text is blue when not injured. Otherwise - red.
        var textIsBlue = !modifiedByInjure && attribute.Injury == 0;
        _actualValueField.color = UIColorValues.Color(
            textIsBlue ? UIColor.BLUE_DARK : UIColor.RED);
        
        var modifierBackgroundColor = UIColorValues.Color(
            AdjustedValue == 0 ? UIColor.YELLOW : UIColor.LIGHT_GREY);
        modifierBackground.color = modifierBackgroundColor;
        valueBackground.color = modifierBackgroundColor;
        
        
        if (listener != null & isToCallListener) { listener.Invoke();}
    }
}
