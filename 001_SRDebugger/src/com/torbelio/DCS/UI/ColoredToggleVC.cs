/*
 * Binds the colored selectable to a `Toggle`, which becomes the only store for `IsOn`. While the
 * component is enabled, every toggle value change recolors through `UpdateOnOffState`. `OnEnable`
 * first syncs the colors to the current value and then subscribes, and `OnDisable` unsubscribes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace com.torbelio.DCS.UI
{

	[RequireComponent(typeof(Toggle))]
	public class ColoredToggleVC : ColoredSelectableVC
	{

		private Toggle _toggle;

		private Toggle Toggle
		{
			get
			{
				if (_toggle == null)
				{
					_toggle = GetComponent<Toggle>();
				}
				return _toggle;
			}
		}


		public override bool IsOn
		{
			get { return Toggle.isOn; }
			// Does not recolor directly: the `onValueChanged` listener does, and only while the
			// component is enabled.
			set { Toggle.isOn = value; }
		}


		protected override void OnEnable()
		{
			base.OnEnable();

			OnToggleSwitched(Toggle.isOn);
			Toggle.onValueChanged.AddListener(OnToggleSwitched);
		}

		protected override void OnDisable()
		{
			base.OnDisable();

			Toggle.onValueChanged.RemoveListener(OnToggleSwitched);
		}

		private void OnToggleSwitched(bool isOn)
		{
			UpdateOnOffState();
		}

		public void TurnOnWithCallback(bool isToBeOn, bool isToCallEvent)
		{
			if (isToCallEvent)
			{
				Toggle.isOn = isToBeOn;
			}
			else
			{
				// Listeners do not hear this change, so the colors are refreshed by hand.
				Toggle.SetWithoutCallback(isToBeOn);
				UpdateOnOffState();
			}
		}

		public void SetInteractable(bool isToBeInteractable)
		{
			Toggle.interactable = (isToBeInteractable);
		}

	}
}
