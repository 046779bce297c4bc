/*
 * Base for a bar of tab buttons paired with tab pages: the active tab is whichever page GameObject
 * is active, and switching hides that page, shows the next one found through TabsCtrl and re-syncs
 * the buttons without firing their callbacks.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public abstract class TabBarVC : UpdatableVC
{
	[SerializeField] private bool _resetStateOnEnable = true;
	[SerializeField] protected List<TabButtonVC> _buttons;
	[SerializeField] protected List<TabContentVC> _tabs;
	private TabsCtrl _ctrl;

	public abstract List<Tabs> tabs();

	public TabContentVC Content(Tabs forTab) {
		if(_ctrl == null)
		{
			_ctrl = GameObject.FindObjectOfType<TabsCtrl>();
		}

		if(_ctrl == null) {
			Log.Error("no TabsCtrl in scene");
		}

		return _ctrl.Content(forTab);
	}			

	protected void RefreshButtons() {
		foreach (TabButtonVC b in _buttons) {
			b.GetComponent<Toggle>().SetWithoutCallback(b.tab == ActiveTab);
		}
	}

	protected Tabs ActiveTab {
		get {
			// The first page with activeSelf set wins; with none active this returns NONE.
			TabContentVC tabContent = _tabs.Find(t => t.gameObject.activeSelf);
			if(tabContent != null)
				return tabContent.tab;
			
			return Tabs.NONE;
		}
	}

	protected override void Awake() {
		if(_buttons.Count != _tabs.Count) Log.Error("Incorrect buttons or tabs count");

		foreach (TabButtonVC btn in _buttons) {
			if(btn == null)
				Log.Error("Missing tab button!: " + transform.Path());
		}

		foreach (TabContentVC c in _tabs) {
			// All pages start hidden, then the first button is switched on through IsOn, which
			// fires its toggle callbacks.
			c.gameObject.SetActive(false);
		}

		if(_buttons.Count > 0 && _buttons[0] != null)
		{
			_buttons[0].IsOn = true;
		}	
	}

	protected override void OnEnable ()
	{
		base.OnEnable ();

		// Needs at least one button; with _resetStateOnEnable the first tab is reselected each
		// time the bar is enabled.
		if(_resetStateOnEnable && !_buttons[0].IsOn) {
			_buttons[0].IsOn = true;
		}
	}

	public virtual void SwitchToTab(Tabs next) {
		Debug.Log("switching tab to: " + next.ToString());
		if(ShouldSwitch(next)) {

			// Other buttons are cleared without callbacks so turning them off triggers no
			// navigation.
			foreach (TabButtonVC t in _buttons) {
				if(t.tab != next) {
					t.SetValueWithoutCallback(false);
				}
			}

			DoSwitchToTab(next);
		}			
	}			

	protected virtual bool ShouldSwitch(Tabs toNext) {
		// Switching to the tab already shown does nothing.
		return (ActiveTab != toNext); 
	}	

	protected virtual void ShowTab(Tabs nextOne) {
		Content(nextOne).gameObject.SetActive(true);
		RefreshButtons();
	}

	public virtual void DoSwitchToTab(Tabs nextOne) {
		if(ActiveTab != Tabs.NONE)
		{
			Content(ActiveTab).gameObject.SetActive(false);
		}

		System.Action delayed = () => {
			ShowTab(nextOne);
		};
		delayed();
	}					

	public void SetDisabled (bool disabled) {
		foreach (TabButtonVC btn in _buttons) {
			btn.SetDisabled(disabled);
		}
	}

	public TabContentVC CurrentTab() {
		return _tabs.Find((TabContentVC tab) => tab.gameObject.activeSelf);
	}
}
