/*
 * Routes tab requests to the tab bar that owns each tab, opening parent tabs first, and caches tab
 * pages and bars found with Resources.FindObjectsOfTypeAll, which also returns inactive objects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using com.torbelio.DCS.UI;

public class TabsCtrl : MonoBehaviour
{
	private readonly Dictionary<Tabs, TabContentVC> tabsContent = new Dictionary<Tabs, TabContentVC>();
	private Dictionary<Type, TabBarVC> viewControllers = new Dictionary<Type, TabBarVC>();

	public TabContentVC Content(Tabs forTab) {
		// The null test also catches destroyed pages, so a missing or destroyed entry triggers a
		// full rescan.
		if(tabsContent.ContainsKey(forTab) && tabsContent[forTab] != null) return tabsContent[forTab];

		//refill tab dictionary
		foreach (var t in Resources.FindObjectsOfTypeAll<TabContentVC>()) {
			AddContent(t, t.tab);
		}
		if(tabsContent.ContainsKey(forTab)) return tabsContent[forTab];

		Debug.LogErrorFormat("no content for tab: {0}", forTab);
		return null;
	}

	private void AddContent(TabContentVC content, Tabs forTab) {
		// Keeps the first page found for a tab; a later page with the same tab is ignored unless
		// the stored one is gone.
		if(!tabsContent.ContainsKey(forTab) || tabsContent[forTab] == null) {
			tabsContent[forTab] = content;
		}
	}

	private void Start()
	{
	    // SKILLS first opens CHARACTER, so start-up shows both the character bar and its skills
	    // page.
	    GoToTab(Tabs.SKILLS);
	}

	public void GoToTab(Tabs goTo) {
		switch (goTo) {
			
			case Tabs.CHARACTER:
			case Tabs.WORLD:
			case Tabs.LOG:
			case Tabs.NOTES:
				FindVC<TopTabBarVC>().SwitchToTab(goTo);
				break;

			case Tabs.LOG_ENTRY:
			case Tabs.LOG_EDIT:
				// The parent tab is opened first, unless it is open (LOG again opens the date editor), so
				// that the nested bar's page is shown before that bar switches.
				if (FindVC<TopTabBarVC>().CurrentTab()?.tab != Tabs.LOG) GoToTab(Tabs.LOG);
				FindVC<JournalTabBarVC>().SwitchToTab(goTo);
				break;

			case Tabs.SKILLS:
			case Tabs.WEAPONS:
			case Tabs.EQUIPMENT:
			case Tabs.CONTACTS:
			case Tabs.CAREER:
			case Tabs.COMBAT:
				GoToTab(Tabs.CHARACTER);
				FindVC<CharacterTabBarVC>().SwitchToTab(goTo);
				break;
		
			default:
				Debug.LogError("don't know where this tab belongs: " + goTo.ToString());
				break;
		}
	}			

	TabBarVC FindVC<T>() 
		where T : TabBarVC
	{
		var type = typeof(T);
		
		if (viewControllers.ContainsKey(type))
			return viewControllers[type];
		
		foreach (var uiElement in Resources.FindObjectsOfTypeAll<TabBarVC>())
		{
			if (uiElement is T)
			{
				// Only found bars are cached; after a failed search the next call scans again.
				viewControllers.Add(type, uiElement);
				return uiElement;
			}
		}
		
		Debug.LogError("couldn't find tab bar view controller of type: " + type);
		return null;
	}
}
