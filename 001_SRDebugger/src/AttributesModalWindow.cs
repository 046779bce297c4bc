/*
 * Saves the attribute panel's edits and then closes, when apply is pressed.
 */
using UnityEngine;

public class AttributesModalWindow:ModalWindowInstant
{
	[SerializeField] AttributesModalPanelVC _panel;

    public void OnApplyBtn() {
        _panel.Save();
        CloseWindow();
    }
}
