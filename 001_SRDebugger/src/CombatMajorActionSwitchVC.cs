/*
 * Wraps a Toggle for one major combat action, forwarding value changes to the panel given in Setup
 * and letting interaction be blocked.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CombatMajorActionSwitchVC : MonoBehaviour
{
	public CombatMajorAction Type;

	private Toggle _toggle;
	public Toggle Toggle
	{
		get{ if (_toggle == null) { _toggle = GetComponent<Toggle>(); } return _toggle; }
	}

	private CombatPanelVC _panel;

	void OnEnable()
	{
		Toggle.onValueChanged.AddListener(OnToggled);
	}

	void OnDisable()
	{
		Toggle.onValueChanged.RemoveListener(OnToggled);
	}

	public void Setup(CombatPanelVC panel)
	{
		_panel = panel;
	}

	/// <summary>
	/// Setup must run before the first toggle, because the panel is called without a null check.
	/// </summary>
	void OnToggled(bool isOn)
	{
		Debug.LogFormat("toggled: {0} to: {1}", Type, isOn);
		_panel.OnMajorActionWasToggled(isOn);
	}

	public void Block(bool block)
	{
		Toggle.interactable = !block;
	}
}
