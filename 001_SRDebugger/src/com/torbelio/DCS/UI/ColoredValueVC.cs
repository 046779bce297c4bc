/*
 * Holds an integer and maps its sign onto the sibling colored item. Subclasses supply `SetText`.
 */
using UnityEngine;

namespace com.torbelio.DCS.UI
{

	[RequireComponent(typeof(ColoredItemVC))]
	public class ColoredValueVC : MonoBehaviour
	{

		[SerializeField]
		private bool _signed;

		protected int _rawValue;

		private ColoredItemVC _coloredItem;


		public bool Signed
		{
			get { return _signed; }
			set { _signed = value; }
		}

		public int RawValue
		{
			get { return _rawValue; }
			set
			{
				_rawValue = value;
				// Every set writes text and changes a color. A positive value turns the item on,
				// and zero turns it off. A negative value only highlights, leaving `IsOn` as it
				// was.
				SetText(_signed ? _rawValue.ToSignedString() : _rawValue.ToString());
				if (_rawValue > 0)
				{
					ColoredItem.IsOn = true;
				}
				else if (_rawValue == 0)
				{
					ColoredItem.IsOn = false;
				}
				else if (_rawValue < 0)
				{
					ColoredItem.SetHighlighted(true);
				}
			}
		}

		public ColoredItemVC ColoredItem
		{
			get
			{
				if (_coloredItem == null)
				{
					_coloredItem = GetComponent<ColoredItemVC>();
				}
				return _coloredItem;
			}
		}

		protected virtual void SetText(string text)
		{
			// The base class throws, so only subclasses that override this can have `RawValue`
			// set.
			throw new System.NotImplementedException();
		}
	}
}
