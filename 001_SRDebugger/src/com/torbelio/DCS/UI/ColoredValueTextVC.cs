/*
 * Shows the formatted value in a plain `Text`.
 */
using UnityEngine;
using UnityEngine.UI;

namespace com.torbelio.DCS.UI
{

	public class ColoredValueTextVC : ColoredValueVC
	{
		[SerializeField]
		private Text _value;

		protected override void SetText(string text)
		{
			_value.text = text;
		}
	}
}
