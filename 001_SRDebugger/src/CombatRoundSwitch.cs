/*
 * Keeps a round switch's ColoredItemVC highlight in step with its Toggle. The listener is attached
 * while enabled and removed when disabled, and the state is copied on enable to catch changes made
 * while it was off.
 */
using UnityEngine;
using UnityEngine.UI;
using com.torbelio.DCS.UI;

public class CombatRoundSwitch : UpdatableVC
{
    private Toggle _toggle;

    /// <summary>
    /// Fetched with GetComponent on first use, then cached.
    /// </summary>
    public Toggle Toggle {
        get {
            if (_toggle == null) {_toggle = GetComponent<Toggle>();}
            return _toggle;
        }
    }

    private ColoredItemVC _coloredItem;

    private ColoredItemVC ColoredItem {
        get {
            if (_coloredItem == null) {_coloredItem = GetComponent<ColoredItemVC>();}
            return _coloredItem;
        }
    }

    [SerializeField] public Text Number;

    protected override void OnEnable()
    {
        base.OnEnable();

        Toggle.onValueChanged.AddListener(OnValueChanged);
        ColoredItem.IsOn = Toggle.isOn;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        Toggle.onValueChanged.RemoveListener(OnValueChanged);
    }

    private void OnValueChanged(bool on)
    {
        ColoredItem.IsOn = Toggle.isOn;
    }
}
