/*
 * Tab button backed by a Toggle: turning it on asks the scene's TabsCtrl to open its tab, while
 * turning it off does nothing.
 */
using UnityEngine;
using UnityEngine.UI;


public class TabButtonVC : UpdatableVC {
	[SerializeField] private Tabs _tab;

	public Tabs tab {
		get { return _tab; }	
	}

	private Toggle _toggle;

	protected override void Awake() {
		base.Awake();

		// A NONE tab gets no listener, so toggling it never navigates.
		if(tab == Tabs.NONE) {
			Debug.LogErrorFormat("NONE tab button: {0}", transform.Path());
			return;
		}

		TabsCtrl ctrl = GameObject.FindObjectOfType<TabsCtrl>();

		Toggle.onValueChanged.AddListener((bool isOn) => {
			if(isOn) {
				ctrl.GoToTab(tab);
			}
		});
	}		

	public void SetValue(bool value) {
		Toggle.isOn = value;
	}

	/// <summary>
	/// Unlike SetValue and the IsOn setter, this changes the toggle without firing the navigation
	/// listener.
	/// </summary>
	public void SetValueWithoutCallback(bool value) {
		Toggle.SetWithoutCallback(value);
	}

	public bool IsOn {
		get { return Toggle.isOn; }
		set { Toggle.isOn = value; }
	}

	Toggle Toggle {
		get {
			if(_toggle == null)
			{
				_toggle = GetComponent<Toggle>();
			}
			return _toggle;
		}
	}

	public void SetDisabled(bool disabled) {
		Toggle.interactable = !disabled;
	}
}
