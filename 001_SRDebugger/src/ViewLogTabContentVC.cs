using System.Collections.Generic;
using com.torbelio.Traveller.DataModel;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// List tab of the journal: a dropdown of the character's entries (date and title) and the chosen
/// entry's place and notes. The editor opens on SelectedEntry; the delete button removes it.
/// </summary>
public class ViewLogTabContentVC : TabContentVC
{
	public override Tabs tab { get { return Tabs.LOG_ENTRY; } }

	[SerializeField] Dropdown _entries;
	[SerializeField] Text _entryText;

	List<JournalEntry> _list = new List<JournalEntry>();

	public JournalEntry SelectedEntry { get; private set; }

	protected override void Awake()
	{
		base.Awake();
		_entries.onValueChanged.AddListener(OnEntrySelected);
	}

	public override void UpdateView()
	{
		base.UpdateView();
		_list = DataModel.Character.JournalEntries();
		// The selection stays on its entry while it is in the journal; otherwise the newest one.
		if (SelectedEntry == null || !_list.Contains(SelectedEntry))
		{
			SelectedEntry = _list.Count > 0 ? _list[_list.Count - 1] : null;
		}

		var captions = new List<string>();
		foreach (var entry in _list)
		{
			captions.Add(entry.EntryDate.ImperialDay.ToString("D3") + "–" + entry.EntryDate.ImperialYear.ToString("D4") + "  " + entry.Title);
		}
		_entries.ClearOptions();
		_entries.AddOptions(captions);
		if (SelectedEntry != null)
		{
			_entries.value = _list.IndexOf(SelectedEntry);
		}
		ShowSelected();
	}

	void OnEntrySelected(int index)
	{
		SelectedEntry = index >= 0 && index < _list.Count ? _list[index] : null;
		ShowSelected();
	}

	void ShowSelected()
	{
		if (SelectedEntry == null)
		{
			_entryText.text = "–";
			return;
		}
		_entryText.text = "LOCATION: " + WorldSelectionModalWindow.NameFromLocation(SelectedEntry.Location) + "\n" + SelectedEntry.Notes;
	}

}
