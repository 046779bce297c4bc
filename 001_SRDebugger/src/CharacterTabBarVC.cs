using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

// ------------------------------------------ -------------------------------------------------------------
// CharacterTabBar
// ------------------------------------------ -------------------------------------------------------------
public class CharacterTabBarVC : TabBarVC
{
	// -. PUBLIC

	public override List<Tabs> tabs()
	{
		return new List<Tabs>(
			new Tabs[] {
				Tabs.CAREER,
				Tabs.COMBAT,
				Tabs.CONTACTS,
				Tabs.EQUIPMENT,
				Tabs.SKILLS,
				Tabs.WEAPONS,
			}
		);
	}

	protected override bool ShouldSwitch(Tabs toNext)
	{
		// Also switches when the top tabs show something other than the character content, so
		// picking the current tab still brings the character view back.
		return base.ShouldSwitch(toNext) || _topTabs.CurrentTab() != _tabContent;
	}

	protected override void ShowTab(Tabs nextOne)
	{
		// custom logic for entering combat
		if(nextOne == Tabs.COMBAT)
		{
			// This flag goes to the avatar and decides whether the buttons animate down or jump
			// there.
			var wasAlreadyShowingCharacter = _topTabs.CurrentTab() == _tabContent;

			// ask avatar to become tall
			_avatar.ShowTallAvatar(true, wasAlreadyShowingCharacter);

			// if we're switching from character avatar is already tall, and we don't need to switch top tabs
			// just move the buttons down
			if (wasAlreadyShowingCharacter)
			{
				// The content is shown and the buttons refreshed only after the 0.4s move
				// finishes.
				MoveButtons( BUTTONS_POS_BOTTOM, () => {
					App.EnableInput();
					Content(nextOne).gameObject.SetActive(true);
					RefreshButtons();
				});
			}
			else
			{
				// if we arrived from another tab...

				// move top tab back to character
				_topTabs.SwitchToCharacter();

				Content(nextOne).gameObject.SetActive(true);
				// No animation here: the buttons jump straight to the combat position while the
				// top tabs switch.
				_tabButtons.anchoredPosition = new Vector2(_tabButtons.anchoredPosition.x, BUTTONS_POS_BOTTOM);
				RefreshButtons();
			}

			// NOTE: don't call base, tab buttons are adjusted here
		}
		else
		{
			base.ShowTab(nextOne);
		}
	}

	public override void DoSwitchToTab(Tabs nextOne)
	{
		// custom logic for exiting combat
		if(ActiveTab == Tabs.COMBAT)
		{
			// are we switching from the tall combat avatar
			// which happens when we are viewing the character tab
			var shouldLockTopTabs = _topTabs.CurrentTab() == _tabContent;

			// tell avatar to leave the tall state
			_avatar.ShowTallAvatar(false, shouldLockTopTabs);

			// hide the last tab
			Content(ActiveTab).gameObject.SetActive(false);

			// defer next actions for later, to avoid duplication
			Action showNext = () =>
			{
				// show next tab (standard default)
				ShowTab(nextOne);
			};

			// if we're coming from character tab
			// have to move the tabs up and lock input
			if (shouldLockTopTabs)
			{
				// disable all input while we move tabs up and down
				App.DisableInput();

				// Input comes back before showNext runs, so the next tab is shown with input
				// enabled.
				MoveButtons( BUTTONS_POS_TOP, () =>
				{
					App.EnableInput();
					showNext();
				});
			}
			else
			{
				// we were not on the character tab

				// don't lock the input
				// move the buttons immediately
				_tabButtons.anchoredPosition = new Vector2(_tabButtons.anchoredPosition.x, BUTTONS_POS_TOP);

				// next tab is shown instantly
				showNext();
			}
		}
		else
		{
			base.DoSwitchToTab(nextOne);
		}
	}

	private void MoveButtons( float y, Action onMoved )
	{
		// onMoved runs only when the tween completes; a tween killed before then never calls it.
		_tabButtons.DOAnchorPos( new Vector2( _tabButtons.anchoredPosition.x, y ), 0.4f).SetEase( Ease.InOutCirc ).OnComplete(() => {
			onMoved();
		});
	}

	public void ExitCombat()
	{
		var idx = _tabs.FindIndex(item => item.gameObject.activeSelf == true);
		// Turning on the first button starts the switch away from combat; nothing happens unless
		// the active content is the combat tab.
		if (_tabs[idx] is CombatTabContentVC )
		{
			_buttons[0].IsOn = true;
		}
	}

	// -. INSPECTOR

	[SerializeField]
	TopTabBarVC _topTabs;

	[SerializeField]
	CharacterTabContentVC _tabContent;

	[SerializeField]
	AvatarVC _avatar;

	[SerializeField]
	RectTransform _tabButtons;

	// -. PRIVATE
	const float BUTTONS_POS_TOP = 192;
	/// <summary>
	/// Anchored y of the tab buttons: 192 outside combat, -186 while in combat.
	/// </summary>
	const float BUTTONS_POS_BOTTOM = -186;
}
