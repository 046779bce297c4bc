/*
 * Journal screen controller that switches between the entry list and the entry editor and handles
 * the buttons that move between them. SwitchToView toggles both panels, the avatar, the delete,
 * submit and cancel buttons, and the log buttons, and moves the button row. The new, edit,
 * view-log, cancel and submit handlers decide whether to save the editor before switching and
 * which entry the editor is loaded with.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class JournalVC : UpdatableVC
{
	[SerializeField] GameObject _buttonsRow;
	[SerializeField] Button _deleteBtn;
	[SerializeField] Button _submitBtn;
	[SerializeField] Button _cancelBtn;
	[SerializeField] Toggle _listViewTgl;
	[SerializeField] Toggle _newEntryTgl;
	[SerializeField] Toggle _editEntryTgl;
	[SerializeField] Button _individualLogBtn;
	[SerializeField] Button _allLogsBtn;

	const float BUTTONS_POS_TOP = 626;
	const float BUTTONS_POS_BOTTOM = 382;

	ViewLogTabContentVC _listView;
	EntryEditorTabContentVC _editor;
	AvatarVC _avatar;

	GameObject ButtonsRow { get { return _buttonsRow; } }
	Button DeleteBtn { get { return _deleteBtn; } }
	Button SubmitBtn { get { return _submitBtn; } }
	Button CancelBtn { get { return _cancelBtn; } }
	Toggle ListViewTgl { get { return _listViewTgl; } }
	Toggle NewEntryTgl { get { return _newEntryTgl; } }
	Toggle EditEntryTgl { get { return _editEntryTgl; } }
	/// <summary>
	/// The list view, editor and avatar are found on first use with Resources.FindObjectsOfTypeAll,
	/// which also returns inactive objects, and the first match is cached.
	/// </summary>
	ViewLogTabContentVC ListView
	{
		get
		{
			if (_listView == null)
			{
				_listView = Resources.FindObjectsOfTypeAll<ViewLogTabContentVC>().FirstOrDefault();
			}
			return _listView;
		}
	}
	EntryEditorTabContentVC Editor
	{
		get
		{
			if (_editor == null)
			{
				_editor = Resources.FindObjectsOfTypeAll<EntryEditorTabContentVC>().FirstOrDefault();
			}
			return _editor;
		}
	}
	AvatarVC AvatarView
	{
		get
		{
			if (_avatar == null)
			{
				_avatar = Resources.FindObjectsOfTypeAll<AvatarVC>().FirstOrDefault();
			}
			return _avatar;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		// The screen always starts on the list view.
		SwitchToView(JournalTabs.LIST_VIEW);
	}

	void SwitchToView(JournalTabs to)
	{
		Debug.Log("SwitchToView");
		bool toListVisible = to == JournalTabs.LIST_VIEW;

		ListView.gameObject.SetActive(toListVisible);
		Editor.gameObject.SetActive(!toListVisible);

		DeleteBtn.gameObject.SetActive(toListVisible);
		CancelBtn.gameObject.SetActive(!toListVisible);
		SubmitBtn.gameObject.SetActive(!toListVisible);

		_allLogsBtn.gameObject.SetActive(toListVisible);
		_individualLogBtn.gameObject.SetActive(toListVisible);
		// The edit toggle works only from the list, where an entry can be selected.
		EditEntryTgl.interactable = toListVisible;

		float buttonsY = toListVisible ? BUTTONS_POS_BOTTOM : BUTTONS_POS_TOP;
		ButtonsRow.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, buttonsY);

		AvatarView.gameObject.SetActive(toListVisible);
		Debug.Log(to.ToString());
	}

	public void NewJournalEntryClick()
	{
		// Pending edits are saved before the form is cleared for a new entry.
		Editor.SaveProgressIfNecessary();
		SwitchToView(JournalTabs.EDIT_ENTRY);
		Editor.Setup(null);
	}

	public void EditJournalEntryClick()
	{
		SwitchToView(JournalTabs.EDIT_ENTRY);
		// Editing opens the entry selected in the list without saving what the editor held before.
		Editor.Setup(ListView.SelectedEntry);
	}

	public void ViewLogOnClick()
	{
		Debug.Log("SaveReturnListener");
		Editor.SaveProgressIfNecessary();
		SwitchToView(JournalTabs.LIST_VIEW);
	}

	/// <summary>
	/// Cancel returns to the list without saving, so unsaved form contents are kept only until the
	/// next Setup.
	/// </summary>
	public void CancelOnClick()
	{
		SwitchToView(JournalTabs.LIST_VIEW);
	}

	public void SubmitOnClick()
	{
		Debug.Log("SaveReturnListener");
		// Submit saves unconditionally, so an empty form still creates an entry with default
		// title, date and notes.
		Editor.Save();
		SwitchToView(JournalTabs.LIST_VIEW);
	}

	enum JournalTabs
	{
		LIST_VIEW,
		EDIT_ENTRY,
		NEW_ENTRY
	}
}
