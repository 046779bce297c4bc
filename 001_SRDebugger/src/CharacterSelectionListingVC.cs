/*
 * Drives the character selection screen. It lists the stored characters filtered by the search
 * bar, previews the selected one in a sliding personnel panel, and switches its buttons between
 * load, new, import, export and delete. The table asks this class for rows through
 * ITableDataSource, and table selection events store an index into the filtered list. Each action
 * that changes the list clears that index and calls UpdateView, which rebuilds the list, reloads
 * the table and then refreshes the panel, texts and buttons in UpdateVisibility. Import and export
 * go through SimpleFileBrowser dialogs, and their results are reported in alert modals.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using com.torbelio.DCS.UI;
using com.torbelio.Traveller.DataModel;
using System.Linq;
using SimpleFileBrowser;
using com.torbelio.Traveller.utility;
using _scripts.character_sheet.modal_windows.alert;
using DG.Tweening;
using System.IO;

public class CharacterSelectionListingVC : UpdatableVC, ITableDataSource
{
    [SerializeField] private CharacterSelectionTableCellVC cellPrefab;
    [SerializeField] private TableVC _table;
    [SerializeField] private CharacterSelectionPersonnelPanelVC _personnelFilePanel;
    [SerializeField] private Text _chooseCharacterText;
    [SerializeField] private Text _noCharactersText;
    [SerializeField] private Text _loadCharacterBtnText;
    [SerializeField] private Text _importExportBtnText;
    [SerializeField] private ColoredSelectableVC _deleteCharacterBtn;
    [SerializeField] private InputField _searchBar;
    [SerializeField] private GameObject settingWindow;
    [SerializeField] private GameObject settingsButtons;
    [SerializeField] private GameObject resolutionToolTip;
    /// <summary>
    /// Result of the latest import attempt; a false value makes OnCharacterImport show the failure
    /// alert.
    /// </summary>
    bool import_succeeded;

    /// <summary>
    /// Filtered copy of DataManager.Characters, in the order the table shows it; the table rows are
    /// indexed into this list, not into the full list.
    /// </summary>
    private List<Character> _characters;
    /// <summary>
    /// Row index into _characters, or null when no row is selected; every list rebuild clears it
    /// first so it cannot point past the new list.
    /// </summary>
    private int? _selectedCharacterIndex;

    /// <summary>
    /// Copy of the selection state kept by UpdateVisibility; the import/export button and the
    /// export callback read it to choose what to do.
    /// </summary>
    bool isCharacterSelected;
    bool export_succeeded;

    protected override void Awake()
    {
        base.Awake();
        // The table reads its row count and its cells from this object, so this must be set before
        // the first ReloadData.
        _table.DataSource = this;

        InitializeAndroid();
        FileBrowser.RequestPermission();
    }

    private void InitializeAndroid()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            // On Android the import/export button's parent object is hidden, along with the
            // settings buttons and the resolution tooltip.
            _importExportBtnText.transform.parent.gameObject.SetActive(false);
            settingsButtons.SetActive(false);
            resolutionToolTip.SetActive(false);
        }
    }

    protected override void OnEnable()
    {
        _personnelFilePanel.gameObject.SetActive(false);
        base.OnEnable();
        // The listener is added here and removed in OnDisable, so re-enabling the screen does not
        // register the handler twice.
        _table.SectionSelectionChanged.AddListener(OnSectionSelectionChanged);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        _table.SectionSelectionChanged.RemoveListener(OnSectionSelectionChanged);
    }

    public override void UpdateView()
    {
        try
        {
            //***Update character count, NOTE - needlessly adds lag overhead every time UI is refreshed
            if (DataModel.DataManager != null)
            {
                // The match is a case-insensitive substring test on Name; an empty search text
                // matches every name, so for example "ali" keeps "Alice" and "Natalia".
                _characters = new List<Character>(DataModel.DataManager.Characters);
                _characters = _characters.Where(c => c.Name.ToLower().Contains(_searchBar.text.ToLower())).ToList();
            }

            _table.ReloadData();
            UpdateVisibility();
        }
        catch (System.NullReferenceException ex)
        {
            // A null reference anywhere in the refresh is logged instead of thrown, so the view
            // can be left partly updated.
            Debug.Log("ERROR in CharacterSelectionListingVC:UpdateView():" + ex.Message);
        }
    }

    private void UpdateVisibility(bool instant = true)
    {
    	// With instant false the refresh runs after a 0.05 s DOTween delay that ignores time
    	// scale, so it still fires while the game is paused.
    	System.Action refreshDetailPanelAction = () => {
            // This local shadows the field and is copied into it on the next line.
            bool isCharacterSelected = _selectedCharacterIndex.HasValue;
            this.isCharacterSelected = isCharacterSelected;
    		_personnelFilePanel.gameObject.SetActive(isCharacterSelected);
    		if (isCharacterSelected)
    			_personnelFilePanel.Setup(_characters[_selectedCharacterIndex.Value]);

	        // With one or more listed characters a prompt appears until one is picked; with none,
	        // only the "No Characters" text shows.
	        if (_characters.Count > 0)
	        {
	            //***Show "Choose a character" text if a character is not selected.
	            //***Hide "No Characters" text.
	            _chooseCharacterText.gameObject.SetActive(isCharacterSelected == false);
	            _noCharactersText.gameObject.SetActive(false);
	        }
	        else
	        {
	            //***Hide "Choose a character" text and show "No Characters" text.
	            _chooseCharacterText.gameObject.SetActive(false);
	            _noCharactersText.gameObject.SetActive(true);
	        }

	        //***Swap button text.
	        if (isCharacterSelected)
	        {
	            _loadCharacterBtnText.text = "Load Character";
	            _importExportBtnText.text = "Export Character";
	        }
	        else
	        {
	            _loadCharacterBtnText.text = "New Character";
	            _importExportBtnText.text = "Import Character";
	        }

	        // Deleting needs a selection, so the delete button is disabled whenever nothing is
	        // selected.
	        _deleteCharacterBtn.SetDisabled(!isCharacterSelected);
	    };

		if (instant)
			refreshDetailPanelAction();
		else
			DOVirtual.DelayedCall(0.05f, () => refreshDetailPanelAction(), ignoreTimeScale: true);
    }
    
    private void OnSectionSelectionChanged(TableCellVC cell, bool selected)
    {
        if (selected)
        {
            // cell.Index is the table row, which is also the position in the filtered _characters
            // list.
            _selectedCharacterIndex = cell.Index;
        }
        else
        {
            _selectedCharacterIndex = null;
        }

        UpdateVisibility();
    }

    public void OnLoadCharacterBtn()
    {
        if (_selectedCharacterIndex.HasValue)
        {
            // The selected row indexes the filtered list, so IndexOf maps the character back to
            // its index in the full DataManager list that LoadCharacter expects.
            int index = DataModel.DataManager.Characters.IndexOf(_characters[_selectedCharacterIndex.Value]);
            DataModel.LoadCharacter(index);
        }
        else
        {
            DataModel.CreateNewCharacter();   
        }

        // The sheet screen opens after either branch, with the loaded character or a new blank
        // one.
        NavManager.GoTo(ScreenID.Sheet, null);
    }

    public void OnImportExportCharacterBtn()
    {
        if (isCharacterSelected)
        {
            OnExportCharacterButton();
        }
        else
        {
            OnImportNewCharacter();
        }
    }

    private void OnCharacterImport(string[] output)
    {
        // Only the first chosen path is imported.
        import_succeeded = Utility.ImportCharacter(DataModel.DataManager, output[0]);
        if (!import_succeeded)
        {
            System.Action<ModalWindow> onReadyCallback = (modal) =>
            {
                (modal as AlertModalWindow).Setup(
                    "Import Failed!",
                    "The file you imported was not a character, corrupted, or the file does not have the correct file extension.");
            };
            NavManager.ShowModalWindow(ModalID.ALERT, onReadyCallback, ModalWindowMode.ON_TOP); 
        }

        // Clearing the selection before UpdateView keeps the old index from pointing into the
        // rebuilt list.
        _selectedCharacterIndex = null;

        UpdateView();
    }

    private void OnCharacterExport(string[] filenames)
    {
        if(isCharacterSelected )
        {
            // export_succeeded is only assigned when a character is selected.
            this.export_succeeded = Utility.ExportCharacter(_characters[_selectedCharacterIndex.Value], filenames[0]);
        }

        // Only success is reported; a failed export shows no alert.
        if (export_succeeded) 
        {
            System.Action<ModalWindow> onReadyCallback = (modal) =>
            {
                (modal as AlertModalWindow).Setup(
                    "Export Succeeded",
                    "Your character exported successfully.");
            };
            NavManager.ShowModalWindow(ModalID.ALERT, onReadyCallback, ModalWindowMode.ON_TOP); 
        }
    }

    public void OnExitBtn()
    {
        // DataModel.OnClosing runs before Application.Quit.
        DataModel.OnClosing();

        Application.Quit();
    }
	public void OnDeleteCharacterBtn()
    {
        // The index is mapped from the filtered list back to the full list, as in
        // OnLoadCharacterBtn.
        int index = DataModel.DataManager.Characters.IndexOf(_characters[_selectedCharacterIndex.GetValueOrDefault()]);

        DataModel.DeleteCharacter(index);
        _selectedCharacterIndex = null;
        UpdateView();
    }

    public void OnSearchBarValueChanged(string s)
    {
        // Any change to the search text clears the selection, because row positions change when
        // the filter changes.
        _selectedCharacterIndex = null;
        UpdateView();
    }

    public void OnImportNewCharacter()
    {
        // The first argument turns off the "all files" filter, so the "Characters" filter is for
        // .tchjson files.
        FileBrowser.SetFilters(false, new FileBrowser.Filter("Characters", ".tchjson"));
        FileBrowser.SetExcludedExtensions(".lnk", ".tmp", ".zip", ".rar", ".exe",".wav");
        FileBrowser.AddQuickLink("Users", "C:\\Users", null);
        FileBrowser.SetDefaultFilter("Characters"); 

        // The dialog is shown inside a coroutine because WaitForLoadDialog yields until the user
        // picks a file or cancels.
        StartCoroutine(ShowLoadDialogCoroutine());
        
    }

    public void OnExportCharacterButton()
    {
        FileBrowser.SetDefaultFilter(".tchjson");
        FileBrowser.SetFilters(false, ".tchjson");
        // An empty cancel callback leaves the screen as it was; the chosen path is exported and
        // the result shown.
        FileBrowser.ShowSaveDialog(OnCharacterExport,
        () => { }, false, false, InitialPathForCurrentOS(), "Export Character", "Save");
    }

    /// <summary>
    /// Every listed platform starts the save dialog in the Desktop folder; any other platform
    /// throws, so no save dialog opens there.
    /// </summary>
    private string InitialPathForCurrentOS()
    {
        switch (Application.platform) {
            case RuntimePlatform.WindowsEditor:
            case RuntimePlatform.WindowsPlayer:
                return System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory);

            case RuntimePlatform.Android:
                return System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory);
            case RuntimePlatform.OSXPlayer:
            case RuntimePlatform.OSXEditor:
                return System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory);
            case RuntimePlatform.LinuxPlayer:
                return System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory);
            default:
                throw new System.Exception("File Browser is not configured for this platform: " + Application.platform);
        }
    }

    public void ExportCharacterTo(string path)
    {
        Utility.ExportCharacter(_characters[_selectedCharacterIndex.Value], path);
    }

    private IEnumerator ShowLoadDialogCoroutine()
    {
        // The dialog allows a single file, not a folder.
        yield return FileBrowser.WaitForLoadDialog(false, true, null, "Load File", "Load"); 
        Debug.Log(FileBrowser.Success);

        if (FileBrowser.Success )
        {
            // To read a file from disk use FileBrowserHelpers
            // Contrary to File.ReadAllBytes this function also works on Android 10+
            byte[] bytes = FileBrowserHelpers.ReadBytesFromFile(FileBrowser.Result[0]);
            var bytesForChar = new List<byte[]>();
            bytesForChar.Add( bytes);

            // Import reads the chosen path again through Utility.ImportCharacter.
            OnCharacterImport(FileBrowser.Result);

        }
        // The selection is also cleared on cancel, so the list always reloads from a state with no
        // selection.
        _selectedCharacterIndex = null;

        UpdateView();
    }

    public void OnSettingsBtnClicked()
    {
        settingWindow.SetActive(true);
    }

    #region Table Data Source

    public int NumberOfSectionsForTable(TableVC table)
    {
        // One table section per filtered character.
        return _characters.Count;
    }

    public float SizeForSectionInTable(TableVC table, int index)
    {
        // Every row uses the prefab's rect height.
        return (cellPrefab.transform as RectTransform).rect.height;
    }

    public TableCellVC CellForSectionInTable(TableVC tableView, int index)
    {
        // A cell with the prefab's reuse id is reused when the table has one free; otherwise a new
        // one is created from the prefab.
        var cell = _table.GetReusableCell(cellPrefab.ReuseIdentifier) as CharacterSelectionTableCellVC;
        if (cell == null)
        {
            cell = Instantiate(cellPrefab);
        }
        cell.Setup(_characters[index]);
        return cell;
    }

    #endregion Table Data Source

    protected delegate void CatchOnClosingFinished();
}
