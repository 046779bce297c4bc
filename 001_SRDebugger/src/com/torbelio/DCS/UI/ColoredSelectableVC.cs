/*
 * Extends the colored item with a `Selectable`, so a non-interactable selectable always shows the
 * disabled colors. `Awake` narrows recoloring to the chosen labels by adding every other text to
 * `IgnoredTexts`. `Update` polls `interactable` and recolors only when it changes, with
 * `_prevInteractable` holding the last seen value. Pointer down shows the highlight colors.
 * Pointer up schedules a 0.1 second return through the shared delayed tween.
 */
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace com.torbelio.DCS.UI
{

	[RequireComponent(typeof(Selectable))]
	public class ColoredSelectableVC : ColoredItemVC, IPointerDownHandler, IPointerUpHandler
	{

		/// <summary>
		/// Last `interactable` value seen; `OnEnable` resets it so that `Update` reacts only to
		/// later changes.
		/// </summary>
		private bool _prevInteractable;
		private Selectable _selectable;

		[SerializeField]
		private Text[] _colorOnlyThoseLablels;

		private Text[] _labels;


		protected Selectable Selectable
		{
			get
			{
				if (_selectable == null)
				{
					_selectable = GetComponent<Selectable>();
					if (_selectable == null)
					{
						_selectable = GetComponentInChildren<Selectable>();
					}
				}
				return _selectable;
			}
		}

		protected Text[] Labels
		{
			get
			{
				if (_labels == null)
				{
					if (_colorOnlyThoseLablels != null && _colorOnlyThoseLablels.Length > 0)
					{
						_labels = _colorOnlyThoseLablels;
					}
					else
					{
						_labels = GetComponentsInChildren<Text>(true);
					}
				}
				return _labels;
			}
		}


		protected override void Awake()
		{
			if (Selectable == null)
			{
				Log.Error("Missing selectable: " + name);
			}
			// Texts outside the assigned labels keep their own color.
			IgnoredTexts.AddRange(Texts.Except(Labels));
			base.Awake();
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			_prevInteractable = Selectable.interactable;
			UpdateOnOffState();
		}

		private void Update()
		{
			// A change is acted on once: the flag flips together with the recolor, so later frames
			// do nothing until `interactable` changes again.
			if (Selectable != null)
			{
				if (Selectable.interactable && !_prevInteractable)
				{
					_prevInteractable = true;

					UpdateOnOffState();
				}
				else if (!Selectable.interactable && _prevInteractable)
				{
					_prevInteractable = false;

					UpdateColors(_backgroundDisabledColor, _textDisabledColor);
				}
			}
		}

		protected override void UpdateOnOffState()
		{
			StopDelayed();
			// A non-interactable selectable takes the disabled colors whatever `IsOn` is.
			if (Selectable.interactable)
			{
				base.UpdateOnOffState();
			}
			else
			{
				UpdateColors(_backgroundDisabledColor, _textDisabledColor);
			}
		}

		public override void SetDisabled(bool disabled)
		{
			// Writes the disabled state into the selectable itself, so the next `Update` sees the
			// same value and does not recolor again.
			Selectable.interactable = !disabled;
			if (Selectable.interactable)
			{
				UpdateOnOffState();
			}
			else
			{
				UpdateColors(_backgroundDisabledColor, _textDisabledColor);
			}
		}


		public void OnPointerDown(PointerEventData eventData)
		{
			if (Selectable.interactable)
			{
				UpdateColors(_backgroundHighlightedColor, _textHighlightedColor);
			}
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			if (Selectable.interactable)
			{
				// The restore is kept in the shared tween field, so `OnDisable` or a newer state
				// change can cancel it.
				_delayedStateUpdate = DOVirtual.DelayedCall(0.1f, UpdateOnOffState);
			}
		}


	}
}
