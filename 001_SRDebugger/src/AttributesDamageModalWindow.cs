/*
 * Lets the player step a damage value between 0 and 99 and passes the result to the callback given
 * to Setup. Setup must run before apply, or no callback is stored.
 */
using System;
using com.torbelio.DCS.UI;
using UnityEngine;

public class AttributesDamageModalWindow : ModalWindowInstant
{
	[SerializeField] ColoredValueTextVC _value;
    Action<int> _callbackOnApply;

    public void Setup(int value, Action<int> callbackOnApply) {
        _value.RawValue = value;
        _callbackOnApply = callbackOnApply;
    }

    /// <summary>
    /// Each press moves the value by 1. A press at either bound is ignored.
    /// </summary>
    public void OnDamageModifierBtns(bool increase) {
        if (increase) {
            if (_value.RawValue < 99)
                _value.RawValue += 1;
        }
        else {
            if (_value.RawValue > 0)
                _value.RawValue -= 1;
        }
    }

    public void OnApplyBtn() {
        // The value goes to the callback, and then the window is closed.
        _callbackOnApply.Invoke(_value.RawValue);
        CloseWindow();
    }
}
