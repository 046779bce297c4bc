/*
 * A ScriptableObject asset maps each label state to a background colour and a text colour, each
 * editable in the inspector, and exposes its two integer thresholds read-only.
 */
using UnityEngine;

/// <summary>
/// The colours a ColoredText takes in each state: background and labels. A ColoredNumber reads
/// values at or above PositiveTreshold as POSITIVIE and at or below NegativeTreshold as NEGATIVE.
/// UNDEFINED has no colours (NOT_SET).
/// </summary>
public class TextColorScheme : ScriptableObject
{
	public enum LabelState
	{
		UNDEFINED,
		NO_TEXT,
		STANDARD,
		POSITIVIE,
		NEGATIVE
	}

	/// <summary>
	/// With the defaults of 1 and -1 a value of 0 sits between the thresholds, so it falls in
	/// neither the positive nor the negative band.
	/// </summary>
	[SerializeField] private int _positiveTreshold = 1;
	[SerializeField] private int _negativeTreshold = -1;

	[SerializeField] private UIColor _backgroundNoTextColor = UIColor.BLUE_DARK;
	[SerializeField] private UIColor _textNoTextColor = UIColor.BLUE_MUTED;

	[SerializeField] private UIColor _backgroundStandardColor = UIColor.BLUE_DARK;
	[SerializeField] private UIColor _textStandardColor = UIColor.BLUE_LIGHT;

	[SerializeField] private UIColor _backgroundPositiveColor = UIColor.BLUE_DARK;
	[SerializeField] private UIColor _textPositiveColor = UIColor.GREEN;

	[SerializeField] private UIColor _backgroundNegativeColor = UIColor.BLUE_DARK;
	[SerializeField] private UIColor _textNegativeColor = UIColor.RED;

	public int PositiveTreshold { get { return _positiveTreshold; } }
	public int NegativeTreshold { get { return _negativeTreshold; } }

	public UIColor BackgroundColor(LabelState state)
	{
		switch (state)
		{
			case LabelState.NO_TEXT: return _backgroundNoTextColor;
			case LabelState.STANDARD: return _backgroundStandardColor;
			case LabelState.POSITIVIE: return _backgroundPositiveColor;
			case LabelState.NEGATIVE: return _backgroundNegativeColor;
			// Any value outside the four coloured states reaches this default, including an
			// integer cast to LabelState that matches no member.
			default: return UIColor.NOT_SET;
		}
	}

	/// <summary>
	/// Mirrors BackgroundColor case for case, so a new LabelState needs a case in both switches or
	/// both return NOT_SET for it.
	/// </summary>
	public UIColor TextColor(LabelState state)
	{
		switch (state)
		{
			case LabelState.NO_TEXT: return _textNoTextColor;
			case LabelState.STANDARD: return _textStandardColor;
			case LabelState.POSITIVIE: return _textPositiveColor;
			case LabelState.NEGATIVE: return _textNegativeColor;
			default: return UIColor.NOT_SET;
		}
	}
}
