using UnityEngine;
using UnityEngine.UI;

namespace com.torbelio.DCS.UI
{

	/// <summary>
	/// A text box for long descriptions: text longer than _maxLength is cut at the last word that
	/// fits and ends in "…"; the full text is opened elsewhere (a description window).
	/// </summary>
	public class TextWithEllipsis : MonoBehaviour
	{
		private const string Ellipsis = "…";

		[SerializeField]
		private Text _text;

		[SerializeField]
		private int _maxLength = 300;

		public void SetText(string text)
		{
			text = text ?? string.Empty;
			if (text.Length > _maxLength)
			{
				int cut = text.LastIndexOf(' ', _maxLength - 1);
				if (cut <= 0)
				{
					cut = _maxLength - 1;
				}
				text = text.Substring(0, cut).TrimEnd() + Ellipsis;
			}
			_text.text = text;
		}
	}
}
