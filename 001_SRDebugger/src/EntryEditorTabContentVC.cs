/*
 * Form controller for creating or editing one journal entry: it loads the title, Imperial day and
 * year, location and notes into input fields and lets the user pick a location and pictures
 * through modal windows. Save rebuilds the entry from the fields and swaps it into the character's
 * journal. When no entry exists yet, the chosen location and any pictures are held in fields until
 * Save creates the entry. Setup should run before the location or picture buttons are used,
 * because both read the current entry.
 */
using System.Collections.Generic;
using System.Linq;
using com.torbelio.Traveller;
using com.torbelio.Traveller.DataModel;
using DataManager = com.torbelio.Traveller.DataManager;
using UnityEngine;
using UnityEngine.UI;

public class EntryEditorTabContentVC : TabContentVC
{
	public override Tabs tab { get { return Tabs.LOG_EDIT; } }

	public InputField _entryTitle;
	public InputField _entryDay;
	public InputField _entryYear;
	public Text _entryLocation;
	public TMPro.TMP_InputField _notesInput;

	JournalEntry _entry;
	TravellerLocation _location, _previousLocation;

	NonLicensedAssetContainer<byte[]> _attachments;

	protected override void OnEnable()
	{
		base.OnEnable();
		float canvasHeight = 530f;
		_notesInput.GetComponent<RectTransform>().sizeDelta = new Vector2(752f, canvasHeight);
	}

	/// <summary>
	/// With a null entry the fields are cleared but _location is kept, so the previously chosen
	/// location is still shown and will be stored by the next Save.
	/// </summary>
	public void Setup(JournalEntry entry)
	{
		_entry = entry;
		_attachments = null;

		if (_entry != null)
		{
			_entryTitle.text = _entry.Title;
			_entryDay.text = _entry.EntryDate.ImperialDay.ToString();
			_entryYear.text = _entry.EntryDate.ImperialYear.ToString();
			// The null-coalescing to null has no effect; this simply copies the entry's location.
			_location = entry.Location ?? null;
			if (_entry.Location != null)
			{
				// Opening an entry with a location also sets the character's current world to that
				// entry's world.
				DataModel.Character.CurrentWorld = _entry.Location.world;
				Debug.LogWarning(_entry.Location.world.Name + " from inside the editor tool");
			}

			_entryLocation.text = "LOCATION: " + WorldSelectionModalWindow.NameFromLocation(entry.Location);
			_notesInput.text = _entry.Notes;
		}
		else
		{
			_entryTitle.text = string.Empty;
			_entryDay.text = string.Empty;
			_entryYear.text = string.Empty;
			if (_location != null)
			{
				_entryLocation.text = "LOCATION: " + WorldSelectionModalWindow.NameFromLocation(_location);
			}
			else
			{
				_entryLocation.text = "LOCATION: None";
			}
			_notesInput.text = string.Empty;
		}

	}

	public void OnLocationBtn()
	{
		System.Action<ModalWindow> callback = (ModalWindow window) =>
		{
			((WorldSelectionModalWindow)window).Setup(OnLocationApplied, false);
		};

		// The callback runs once the world selection window exists and passes it OnLocationApplied
		// as its result handler.
		NavManager.ShowModalWindow(ModalID.SELECT_WORLD, callback, ModalWindowMode.NEXT);
	}

	void OnLocationApplied(TravellerLocation location)
	{
		// The old value is kept so SaveProgressIfNecessary can tell whether the location actually
		// changed.
		_previousLocation = _location;
		_location = location;
		if (_location != null)
		{
			_entryLocation.text = "LOCATION: " + WorldSelectionModalWindow.NameFromLocation(_location);
		}
		else
		{
			_entryLocation.text = "LOCATION: None";
		}
	}

	public void OnAttachmentBtn()
	{

		// The image window gets the stored pictures, or five empty arrays as blank slots when no
		// picture container is found.
		List<byte[]> pngBytes = new List<byte[]>();
		var attachments = FindAttachments();
		if (attachments != null)
		{
			foreach (var picture in attachments.Contents)
			{
				pngBytes.Add(picture);
			}


		}
		else
		{
			for (int i = 0; i < 5; i++)
			{
				pngBytes.Add(new byte[0]);
			}
		}

		System.Action<ModalWindow> callback = (ModalWindow window) =>
		{
			((ImageSelectionModalWindow)window).Setup(pngBytes, OnAttachmentsApplied);
		};

		NavManager.ShowModalWindow(ModalID.SELECT_IMAGE, callback, ModalWindowMode.NEXT);
	}

	/// <summary>
	/// Empty arrays are dropped, then empty slots are appended until there are five pictures; with
	/// two pictures the list becomes five items.
	/// </summary>
	void OnAttachmentsApplied(List<byte[]> pngBytes)
	{
		// The old container is removed first so the entry holds a single private picture
		// container.
		NonLicensedAssetContainer<byte[]> oldAttachments = FindAttachments();
		if (oldAttachments != null)
		{
			_entry.RemoveChild(oldAttachments);
		}
		List<byte[]> pngBytesCorrected = new List<byte[]>();
		foreach (var item in pngBytes)
		{
			if (item.Length != 0)
			{
				pngBytesCorrected.Add(item);
			}
		}

		for (int i = 0; i < 5; i++)
		{
			// A slot is added only when the count equals i, so a list already longer than five is
			// left as it is.
			if (pngBytesCorrected.Count == i)
			{
				pngBytesCorrected.Add(new byte[0]);
			}
		}

		List<byte[]> fotos = new List<byte[]>();
		foreach (var p in pngBytesCorrected)
		{
			fotos.Add(p);
		}

		NonLicensedAssetContainer<byte[]> container = new NonLicensedAssetContainer<byte[]>(DataManager.UserID);
		container.Contents = fotos;
		container.Tags.Add(AssetTag.PRIVATE);

		if (_entry != null)
		{
			_entry.AddChild(container);
		}
		else
		{
			// With no entry yet, the container waits here until Save creates the entry and
			// attaches it.
			_attachments = container;
		}

		Save();
	}

	/// <summary>
	/// Returns the first child container tagged PRIVATE, or null when there is no entry or no such
	/// child.
	/// </summary>
	NonLicensedAssetContainer<byte[]> FindAttachments()
	{
		if (_entry != null)
		{
			return _entry.GetChildren<NonLicensedAssetContainer<byte[]>>(AssetTag.PRIVATE)
			.FirstOrDefault();
		}
		return null;
	}

	public void Save()
	{
		Debug.Log("Save!!!");
		if (_entry == null)
		{
			Debug.Log("_entry == null!!!");
			_entry = new JournalEntry(DataManager.UserID);
			if (_attachments != null)
			{
				_entry.AddChild(_attachments);
			}
		}
		else
		{
			// An existing entry is taken out of the character's journal and added back at the end,
			// so the edited copy replaces it rather than appearing twice.
			DataModel.Character.RemoveJournalEntry(_entry);
		}

		_entry.Title = string.IsNullOrEmpty(_entryTitle.text) ? "No Title" : _entryTitle.text;
		GameDate date = new GameDate();
		// Blank or non-numeric fields default to day 1 and year 1, so the entry taken out above is
		// always added back.
		date.ImperialDay = int.TryParse(_entryDay.text, out int day) ? day : 1;
		date.ImperialYear = int.TryParse(_entryYear.text, out int year) ? year : 1;
		_entry.EntryDate = date;

		_entry.Location = _location;

		// Empty notes are stored as an en dash.
		_entry.Notes = string.IsNullOrEmpty(_notesInput.text) ? "–" : _notesInput.text;
		Debug.LogWarning("there is no overwrite here!");
		DataModel.Character.AddJournalEntry(_entry);
	}

	public void SaveProgressIfNecessary()
	{
		// Inactive editors are skipped, so switching views does not save a form that was never
		// shown.
		if (!isActiveAndEnabled)
		{
			return;
		}
		// Since && binds tighter than ||, this saves when the notes are neither empty nor "-",
		// when any date or title field has text, or when a location is set that differs from the
		// one chosen before it.
		if (!string.IsNullOrEmpty(_notesInput.text) && _notesInput.text != "-" || !string.IsNullOrEmpty(_entryDay.text) || !string.IsNullOrEmpty(_entryYear.text) || !string.IsNullOrEmpty(_entryTitle.text) || _location != null && _location.Equals(_previousLocation) == false)
		{
			Save();
		}

	}


}
