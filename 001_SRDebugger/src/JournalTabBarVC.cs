/*
 * Tab bar for the journal that lists the edit, entry list and new-entry tabs and rearranges the
 * shared buttons whenever a tab is shown.
 */
using System.Collections.Generic;
using UnityEngine;
using com.torbelio.Traveller.DataModel;

public class JournalTabBarVC : TabBarVC
{

	[SerializeField] GameObject _tabButtonHolder;
	[SerializeField] AvatarVC _avatar;
	[SerializeField] ViewLogTabContentVC _listing;
	[SerializeField] EntryEditorTabContentVC _editor;
	[SerializeField] GameObject _deleteBtn, _submitBtn, _cancelBtn;

	const float BUTTONS_POS_TOP = 626;
	const float BUTTONS_POS_BOTTOM = 382;

	public override System.Collections.Generic.List<Tabs> tabs()
	{
		return new List<Tabs>() {
		Tabs.LOG_EDIT,
			Tabs.LOG_ENTRY,
			Tabs.LOG_NEW
		};
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		_avatar.gameObject.SetActive(true);
	}

	/// <summary>
	/// Only the LOG_ENTRY list tab shows the avatar and delete button and puts the button row at
	/// the lower position; the other tabs show submit and cancel with the row moved up.
	/// </summary>
	protected override void ShowTab(Tabs nextOne)
	{
		base.ShowTab(nextOne);
		bool listVisible = nextOne == Tabs.LOG_ENTRY;
		_avatar.gameObject.SetActive(listVisible);
		float y = listVisible ? BUTTONS_POS_BOTTOM : BUTTONS_POS_TOP;
		_tabButtonHolder.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, y);
		_deleteBtn.SetActive(listVisible);
		_submitBtn.SetActive(!listVisible);
		_cancelBtn.SetActive(!listVisible);
		Log.Error("can't differentiatie if it's about new or about editing old");
		// The editor is reset to an empty form on every tab change, including a switch to the
		// list.
		_editor.Setup(null);
	}
}
