/*
 * Edits an integer through an `InputField`. Each parsed edit goes through `RawValue`, which
 * recolors the item and writes the formatted text back.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace com.torbelio.DCS.UI
{

	public class ColoredValueInputVC : ColoredValueVC
	{
		[SerializeField]
		private bool _canBeNegative = true;

		[SerializeField]
		private InputField _value;


		private Action _onInputChanged;


		public void Setup(Action onInputChanged)
		{
			_onInputChanged = onInputChanged;
		}

		private void OnEnable()
		{
			_value.onValueChange.AddListener(OnValueChanged);
		}

		private void OnDisable()
		{
			// Removes every listener on the field, not only `OnValueChanged`.
			_value.onValueChange.RemoveAllListeners();
		}

		/// <summary>
		/// Text that doesn't parse, such as an empty field or a lone "-", leaves `RawValue`
		/// unchanged. When negatives are not allowed, "-5" becomes 0.
		/// </summary>
		private void OnValueChanged(string newValue)
		{
			int value;
			if (int.TryParse(newValue, out value))
			{
				if (value < 0 && !_canBeNegative)
				{
					value = 0;
				}
				RawValue = value;
			}
		}

		protected override void SetText(string text)
		{
			_value.text = text;
			// Runs after every text write, including writes from code that sets `RawValue`.
			if (_onInputChanged != null)
			{
				_onInputChanged.Invoke();
			}
		}


		public void SetDisabled(bool disabled)
		{
			_value.enabled = !disabled;
			ColoredItem.SetDisabled(disabled);
		}
	}
}
