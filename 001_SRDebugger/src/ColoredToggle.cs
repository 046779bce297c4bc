using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Toggle coloured from a scheme by its state: pressed, on, off or disabled. ForceTextColor pins
/// the labels to one colour over the scheme's; with no colour the scheme's come back.
/// </summary>
[RequireComponent(typeof(Toggle))]
public class ColoredToggle : ColoredSelectable
{
	private Color? _forcedTextColor;
	private bool _colored;

	protected override SelectableColorScheme.SelectableState ActualState()
	{
		var toggle = (Toggle)Self;
		return toggle.IsInteractable()
			? (IsPressed
				? SelectableColorScheme.SelectableState.HIGHLIGHTED
				: (toggle.isOn ? SelectableColorScheme.SelectableState.ON : SelectableColorScheme.SelectableState.OFF))
			: SelectableColorScheme.SelectableState.DISABLED;
	}

	public void ForceTextColor(Color? color = null)
	{
		_forcedTextColor = color;
		// Before the first state is coloured, only a forced colour can be shown.
		if (_colored) {
			UpdateColors();
		} else if (color.HasValue) {
			ApplyForcedColor();
		}
	}

	protected override void UpdateColors()
	{
		_colored = true;
		base.UpdateColors();
		if (_forcedTextColor.HasValue) {
			ApplyForcedColor();
		}
	}

	private void ApplyForcedColor()
	{
		foreach (var lbl in GetComponentsInChildren<Text>(true)) {
			lbl.color = _forcedTextColor.Value;
		}
	}
}
