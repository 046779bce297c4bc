/*
 * Tracks the selected attack mode and the Reload, Single, Burst and Fullauto buttons, each tied
 * through a ModeLinks entry to its button and meter. ClickMode sets the mode from a button's name,
 * highlights that button only and raises onSelectionChanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FFD_Attack_Method : MonoBehaviour
{
	public FFD_Attack_MainScreen mainScreen;
	public List<ModeLinks> links;

	public enum AttackModes
	{
		Reload,
		Single,
		Burst,
		Fullauto,
		Unarmed
	};

	public AttackModes attackMode = AttackModes.Single;

	public Color32 normal;
	public Color32 selected;

	[SerializeField] public ItemClickEvent onSelectionChanged;

	public AttackModes GetMode()
	{
		return attackMode;
	}

	/// <summary>
	/// Enables or disables the mode's button and sets its meter; Getlinks returns null when no link
	/// matches.
	/// </summary>
	public void SetMode(AttackModes _type, bool _active, float _base, float _change)
	{
		ModeLinks item = Getlinks(_type);
		item.button.interactable = _active;

		item.meter.SetMeter(_base, _change);
	}


	/// <summary>
	/// Sets the mode to Reload before the main screen opens the reload window.
	/// </summary>
	public void ClickReload()
	{
		ClickMode("Reload");

		mainScreen.Reload();
	}


	/// <summary>
	/// A name matching no case, "Unarmed" included, leaves the mode as it was but still recolors
	/// the buttons and raises the event.
	/// </summary>
	public void ClickMode(string _name)
	{
		if (_name == AttackModes.Reload.ToString())
		{
			attackMode = AttackModes.Reload;
		}

		if (_name == AttackModes.Single.ToString())
		{
			attackMode = AttackModes.Single;
		}

		if (_name == AttackModes.Burst.ToString())
		{
			attackMode = AttackModes.Burst;
		}

		if (_name == AttackModes.Fullauto.ToString())
		{
			attackMode = AttackModes.Fullauto;
		}

		SetColor(AttackModes.Reload, normal);
		SetColor(AttackModes.Single, normal);
		SetColor(AttackModes.Burst, normal);
		SetColor(AttackModes.Fullauto, normal);

		SetColor(attackMode, selected);

		onSelectionChanged.Invoke(attackMode);
	}


	/// <summary>
	/// Button colors form a struct, so a copy is edited and assigned back.
	/// </summary>
	public void SetColor(AttackModes _mode, Color32 _color)
	{
		var a = Getlinks(_mode).button.colors;
		a.normalColor = _color;
		Getlinks(_mode).button.colors = a;
	}

	private ModeLinks Getlinks(AttackModes _mode)
	{
		for (int i = 0; i < links.Count; i++)
		{
			if (_mode == links[i].mode) return links[i];
		}

		return null;
	}

	[Serializable]
	public class ModeLinks
	{
		public AttackModes mode;
		public Button button;
		public FFD_ChangeMeter meter;
	}

	[Serializable] public class ItemClickEvent : UnityEvent<AttackModes>
	{
	}
}
