/*
 * An attribute row that also carries a Toggle and a working value, RawValue, which Setup takes
 * from the character's stored raw value; ApplyAttributeValue changes it and RestoreValues puts it
 * back. When the user flips the toggle, the Setup callback is called with the row itself, while
 * changes made in code by SetToggleOff are kept from reaching it by _blockToggle. Enabling the row
 * resets the toggle to off, and disabling it also turns the toggle off and makes it
 * non-interactive.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class AttributeToggleVC : AttributeVC
{
	[SerializeField] private Image ToggleImages;
	public int RawValue { get; private set; }

	private int _startingValue;
	private Action<AttributeToggleVC> _onToggleChangedCallback;
	private Toggle _toggle;
	private bool _blockToggle;

	/// <summary>
	/// Looked up once and cached on first use.
	/// </summary>
	public Toggle Toggle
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

	protected override void OnEnable()
	{
		base.OnEnable();
		Toggle.onValueChanged.AddListener(new UnityAction<bool>(OnToggleChanged));
		SetToggleOff();
		return;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		Toggle.onValueChanged.RemoveListener(new UnityAction<bool>(OnToggleChanged));
		return;
	}

	public void Setup(Action<AttributeToggleVC> onToggleChangedCallback)
	{
		_onToggleChangedCallback = onToggleChangedCallback;
		_startingValue = DataModel.Character.FindAttribute(Type).RawAttribute.Value;
		RawValue = _startingValue;
	}

	private void OnToggleChanged(bool isOn)
	{
		if (_blockToggle)
			return;
		// Setup must have run before the user flips the toggle, since the callback is called
		// without a null check.
		_onToggleChangedCallback(this);
		return;
	}

	public override void SetDisabled(bool disabled)
	{
		if (disabled)
			SetToggleOff();
		Toggle.interactable = !disabled;
		base.SetDisabled(disabled);
		return;
	}

	public void ApplyAttributeValue(int attrValue)
	{
		RawValue = attrValue;
		Value.text = attrValue.ToString();
		UpdateColors();
		return;
	}

	/// <summary>
	/// Colours change only while the toggle is interactive, so a disabled row keeps its look.
	/// </summary>
	protected override void UpdateColors()
	{
		if (Toggle.interactable)
		{
			Log.Warning(">>>> CHangging this without understanding what this is about");
			var attribute = DataModel.Character.FindAttribute(Type);
			Debug.Log("UpdateColors!");
			// Injury here is how far the working value is below the uninjured value: uninjured 8
			// and RawValue 6 give 2, so SetColors uses the injured colouring.
			SetColors(RawValue, attribute.RawAttribute.UninjuredValue - RawValue, attribute.Augumentation);
		}
		return;
	}

	public void RestoreValues()
	{
		RawValue = _startingValue;
		Value.text = _startingValue.ToString();
		AttributeDM attribute = DataModel.Character.FindAttribute(Type);
		SetColors(_startingValue, attribute.Injury, attribute.Augumentation);
	}

	public void SetToggleOff()
	{
		_blockToggle = true;
		Toggle.isOn = false;
		_blockToggle = false;
		return;
	}

	public void HideToggle(bool hide)
	{
		Toggle.enabled = !hide;
		ToggleImages.gameObject.SetActive(!hide);
		return;
	}
}
