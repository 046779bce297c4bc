/*
 * Each asset maps every state to one background UIColor and one text UIColor. These are set in the
 * inspector, and the field initialisers give the starting values. Both lookups use the same
 * switch, so a state with no case, which here is only UNDEFINED, yields NOT_SET.
 */
using UnityEngine;

/// <summary>
/// The colours a ColoredSelectable takes in each state: background and labels. UNDEFINED has no
/// colours (NOT_SET).
/// </summary>
public class SelectableColorScheme : ScriptableObject
{
	/// <summary>
	/// Unity serializes enum fields by their integer value, so inserting or reordering members
	/// changes the state that any saved asset or scene holding this type reads back.
	/// </summary>
	public enum SelectableState
	{
		UNDEFINED,
		ON,
		OFF,
		HIGHLIGHTED,
		DISABLED
	}

	[SerializeField] private UIColor _backgroundOnColor = UIColor.BLUE_LIGHT;
	[SerializeField] private UIColor _textOnColor = UIColor.NAVY;

	[SerializeField] private UIColor _backgroundOffColor = UIColor.BLUE_DARK;
	[SerializeField] private UIColor _textOffColor = UIColor.BLUE_LIGHT;

	[SerializeField] private UIColor _backgroundHighlightedColor = UIColor.YELLOW;
	[SerializeField] private UIColor _textHighlightedColor = UIColor.NAVY;

	[SerializeField] private UIColor _backgroundDisabledColor = UIColor.BLUE_MUTED;
	[SerializeField] private UIColor _textDisabledColor = UIColor.NAVY;

	public UIColor BackgroundColor(SelectableState state)
	{
		switch (state)
		{
			case SelectableState.ON: return _backgroundOnColor;
			case SelectableState.OFF: return _backgroundOffColor;
			case SelectableState.HIGHLIGHTED: return _backgroundHighlightedColor;
			case SelectableState.DISABLED: return _backgroundDisabledColor;
			default: return UIColor.NOT_SET;
		}
	}

	public UIColor TextColor(SelectableState state)
	{
		switch (state)
		{
			case SelectableState.ON: return _textOnColor;
			case SelectableState.OFF: return _textOffColor;
			case SelectableState.HIGHLIGHTED: return _textHighlightedColor;
			case SelectableState.DISABLED: return _textDisabledColor;
			default: return UIColor.NOT_SET;
		}
	}
}
