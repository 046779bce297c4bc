/*
 * Colours a single numeric label by comparing its integer value with the scheme's positive and
 * negative thresholds.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColoredNumber : ColoredText
{
	protected override TextColorScheme.LabelState WhatState()
	{
		// More or fewer than one label is treated as a setup error and shown as NO_TEXT.
		if (Labels.Length != 1)
		{
			Debug.LogError("ColoredNumber requires to have only single field as text, while there are " + Labels.Length + " on " + transform.Path());
			return TextColorScheme.LabelState.NO_TEXT;
		}

		if (string.IsNullOrEmpty(FirstLabel.text))
		{
			return TextColorScheme.LabelState.NO_TEXT;
		}

		int value;
		// Positive is tested first, so it wins if the thresholds overlap; with PositiveTreshold 1
		// and NegativeTreshold -1, "3" gives POSITIVIE, "0" gives STANDARD and "-2" gives
		// NEGATIVE, while text such as "1.5" logs an error and gives NO_TEXT.
		if (int.TryParse(FirstLabel.text, out value))
		{
			if (value >= Scheme.PositiveTreshold)
			{
				return TextColorScheme.LabelState.POSITIVIE;
			}
			if (value <= Scheme.NegativeTreshold)
			{
				return TextColorScheme.LabelState.NEGATIVE;
			}
			return TextColorScheme.LabelState.STANDARD;
		}

		Debug.LogError("text[" + FirstLabel.text + " on ColoredNumberLabel is not an integer at: " + transform.Path());
		return TextColorScheme.LabelState.NO_TEXT;
	}
}
