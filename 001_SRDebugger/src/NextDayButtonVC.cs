/*
 * Advances the character by one day, applying healing or damage first. When End, Str or Dex is
 * injured, a Medical state opens the healing window in medical-care mode, a Natural state opens it
 * in natural mode, and otherwise damage is applied from the End modifier. The healing window is
 * asynchronous: the date moves on at once, and healing is applied later in OnHealingModalClosed
 * from the character's TodayHealingValue, which is reset to zero at the start of each day. Every
 * branch sends a data-model update message after changing attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ManualHealthState = com.torbelio.Traveller.DataModel.ManualHealthState;

public class NextDayButtonVC : UpdatableVC
{
	[SerializeField] LogButtonVC _logButton;
	[SerializeField] CharacterStatesVC _statesPanel;

	Attr[] _attributes;
	Attr[] Attributes
	{
		get
		{
			if (_attributes == null)
			{
				// End, Str and Dex in this order also set the order in which healing points are
				// spent.
				_attributes = new Attr[] { Attr.End, Attr.Str, Attr.Dex };
			}
			return _attributes;
		}
	}

	public void OnNextDayBtn()
	{
		DataModel.Character.TodayHealingValue = 0;
		if (DataModel.Character.CountInjuredAttributes(Attributes) > 0)
		{
			HashSet<ManualHealthState> states = DataModel.Character.States();
			if (states.Contains(ManualHealthState.Medical))
			{
				ShowHealingModal(HealingMode.MedicalCare);
			}
			else if (states.Contains(ManualHealthState.Natural))
			{
				ShowHealingModal(HealingMode.Natural);
			}
			else
			{
				TakeDamage();
			}
		}
		// The Untrained state is cleared on every day change, whether or not anything was injured.
		DataModel.Character.RemoveState(ManualHealthState.Untrained);

		DataModel.Character.CurrentDate.IncrementByDay();
		_logButton.UpdateDay();
		_statesPanel.UpdateValues();
	}

	public override void UpdateView()
	{
		base.UpdateView();
		_logButton.UpdateDay();
	}

	void HealAttributes()
	{
		int toHeal = DataModel.Character.TodayHealingValue;
		AttributeDM psi = DataModel.Character.FindAttribute(Attr.Psi);
		if (psi != null)
		{
			if (psi.IsInjured)
			{
				// An injured Psi is healed in full, separately from the daily healing points.
				psi.Heal(psi.Injury);
			}
		}
		foreach (Attr attr in Attributes)
		{
			if (DataModel.Character.FindAttribute(attr).IsInjured)
			{
				int injuryValue = DataModel.Character.FindAttribute(attr).BaseValue - DataModel.Character.FindAttribute(attr).TotalValue;
				// Points are spent on each injured attribute in turn: with 5 points, End missing 3
				// and Str missing 4, End heals 3 and Str heals 2. When the remaining points are
				// not more than the injury, they all go to that attribute and the loop stops.
				if (toHeal > injuryValue)
				{
					Heal(DataModel.Character.FindAttribute(attr), injuryValue);
					toHeal -= injuryValue;
				}
				else
				{
					Heal(DataModel.Character.FindAttribute(attr), toHeal);
					break;
				}
			}
		}

		Hub.H.Send<MsgDataModelWasUpdated>(new MsgDataModelWasUpdated());
	}

	void TakeDamage()
	{
		// Only a negative End modifier causes damage, and then each of the three attributes,
		// injured or not, loses that many points; a modifier of -2 injures each by 2.
		int damage = DataModel.Character.FindAttribute(Attr.End).Modifier;
		if (damage < 0)
		{
			foreach (Attr attr in Attributes)
			{
				Injure(DataModel.Character.FindAttribute(attr), damage);
			}
		}
		Hub.H.Send<MsgDataModelWasUpdated>(new MsgDataModelWasUpdated());
	}

	void OnHealingModalClosed()
	{
		_statesPanel.UpdateValues();
		HealAttributes();
	}

	void ShowHealingModal(HealingMode mode)
	{
		Action<ModalWindow> callback = (ModalWindow window) =>
		{
			((HealingModalWindow)window).Setup(mode, OnHealingModalClosed);
		};
		NavManager.ShowModalWindow(ModalID.HEALING, callback, ModalWindowMode.NEXT);
	}

	/// <summary>
	/// Zero or negative amounts are ignored, so an empty healing pool leaves attributes unchanged.
	/// </summary>
	void Heal(AttributeDM attribute, int value)
	{
		if (value > 0)
		{
			attribute.Heal(value);
		}
	}

	void Injure(AttributeDM attribute, int value)
	{
		if (value < 0)
		{
			// Injuries arrive as negative numbers and are applied as their absolute value.
			attribute.ApplyInjury(Math.Abs(value));
		}
	}
}
