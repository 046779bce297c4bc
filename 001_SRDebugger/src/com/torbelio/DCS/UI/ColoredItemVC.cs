/*
 * Drives the background and text colors of a UI item from four states: on, off, highlighted and
 * disabled. Each state maps to a serialized pair of `UIColor` values, and `UpdateColors` converts
 * them with `UIColorValues.Color` and applies them to one `Image` and to the child `Text`s not in
 * `IgnoredTexts`. `UpdateOnOffState` is the common return path from highlight or disable, and it
 * picks the pair from `IsOn`. A `DOTween` delayed call can schedule that return, as `Blink` does.
 * `StopDelayed` kills the pending call so that a late callback cannot overwrite a newer state.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace com.torbelio.DCS.UI
{

	public class ColoredItemVC : MonoBehaviour
	{

		/// <summary>
		/// Texts listed here keep their own color; `UpdateColors` reads this list on every call, so
		/// it must be assigned before any color change.
		/// </summary>
		public List<Text> IgnoredTexts;

		[SerializeField]
		protected UIColor _backgroundOnColor = UIColor.BLUE_LIGHT;
		[SerializeField]
		protected UIColor _textOnColor = UIColor.NAVY;

		[SerializeField]
		protected UIColor _backgroundOffColor = UIColor.BLUE_DARK;
		[SerializeField]
		protected UIColor _textOffColor = UIColor.BLUE_LIGHT;

		[SerializeField]
		protected UIColor _backgroundHighlightedColor = UIColor.YELLOW;
		[SerializeField]
		protected UIColor _textHighlightedColor = UIColor.NAVY;

		[SerializeField]
		protected UIColor _backgroundDisabledColor = UIColor.BLUE_MUTED;
		[SerializeField]
		protected UIColor _textDisabledColor = UIColor.NAVY;

		/// <summary>
		/// Pending delayed return to the on/off colors; `StopDelayed` kills it and clears the
		/// field.
		/// </summary>
		protected Tween _delayedStateUpdate;

		private bool _isOn;
		private Image _background;
		private Text[] _texts;


		/// <summary>
		/// Setting the value recolors at once; derived classes may override both accessors.
		/// </summary>
		public virtual bool IsOn
		{
			get{ return _isOn; }
			set
			{
				_isOn = value;
				UpdateOnOffState();
			}
		}

		/// <summary>
		/// Cached after the first lookup: the object's own `Image` first, then the first one found
		/// in its children.
		/// </summary>
		protected Image Background
		{
			get
			{
				if (_background == null)
				{
					_background = GetComponent<Image>();
					if (_background == null)
					{
						_background = GetComponentInChildren<Image>();
					}
				}
				return _background;
			}
		}

		protected Text[] Texts
		{
			get
			{
				// The lookup runs again while the cached array is empty, so texts found later are
				// still picked up; inactive children are included.
				if (_texts == null || _texts.Length == 0)
				{
					_texts = GetComponentsInChildren<Text>(true);
				}
				return _texts;
			}
		}


		protected virtual void Awake()
		{
			// Only logs; the component keeps running.
			if (Texts == null || Background == null)
			{
				Log.Error("Incorrect colored item: " + name);
			}
		}

		protected virtual void OnEnable()
		{
		}

		protected virtual void OnDisable()
		{
			StopDelayed();
		}

		public void Blink()
		{
			// After 0.2 seconds `UpdateOnOffState` restores the on/off colors, and it also clears
			// this tween through `StopDelayed`.
			_delayedStateUpdate = DG.Tweening.DOVirtual.DelayedCall(0.2f, UpdateOnOffState);
			UpdateColors(_backgroundHighlightedColor, _textHighlightedColor);
		}



		public virtual void SetHighlighted(bool highlighted)
		{
			if (highlighted)
			{
				UpdateColors(_backgroundHighlightedColor, _textHighlightedColor);
			}
			else
			{
				UpdateOnOffState();
			}
		}

		public virtual void SetDisabled(bool disabled)
		{
			if (disabled)
			{
				UpdateColors(_backgroundDisabledColor, _textDisabledColor);
			}
			else
			{
				UpdateOnOffState();
			}
		}

		protected virtual void UpdateOnOffState()
		{
			// A newer explicit state replaces any pending delayed restore.
			StopDelayed();
			if (IsOn)
			{ 
				UpdateColors(_backgroundOnColor, _textOnColor);
			}
			else
			{
				UpdateColors(_backgroundOffColor, _textOffColor);
			}
		}


		protected void UpdateColors(UIColor backgroundColor, UIColor textColor)
		{

			Background.color = UIColorValues.Color(backgroundColor);

			foreach (Text text in Texts)
			{
				if (!IgnoredTexts.Contains(text))
					text.color = UIColorValues.Color(textColor);
			}
		}


		protected void StopDelayed()
		{
			if (_delayedStateUpdate != null)
			{
				_delayedStateUpdate.Kill();
				_delayedStateUpdate = null;
			}
		}



	}
}
