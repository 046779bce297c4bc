/*
 * Drives the world picker panel. Setup decides which world to show (the home world, or the current
 * world with fallbacks), fills either the custom-world fields or the map fields, then lists the
 * sector's worlds for search and loads the sector map. Maps are looked up in the character's
 * StoredSectors cache, then as a PNG in persistent data, then downloaded and written back to disk
 * outside WebGL. Clicks on the scrollable sector call the hex callbacks, which update the labels
 * and _worldLocation. CurrentLocation later returns that location or builds a custom world,
 * depending on which toggle is on.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using System.Collections.Generic;
using com.torbelio.Traveller.DataModel;
using System.IO;
using System;

public class WorldSelectionPanelVC : UpdatableVC
{
    [SerializeField] Toggle _worldSelectionBtn;
    [SerializeField] Toggle _customInputBtn;
    [SerializeField] ScrollRect _scrollRect;
    [SerializeField] Image _loaderBackground;
    [SerializeField] GameObject _viewCustomWorld;
    [SerializeField] GameObject _worldContent;
    [SerializeField] GameObject _customContent;
    [SerializeField] InputField _customInputName;
    [SerializeField] InputField _search;
    [SerializeField] RawImage _sector;
    [SerializeField] Text _sectorName;
    [SerializeField] Text _subsectorName;
    [SerializeField] Text _worldName;
    [SerializeField] Text _worldHex;
    [SerializeField] Text _worldUwp;
    [FormerlySerializedAs("_newWorld")]
    [SerializeField] CustomWorldCreator customWorldCreator;
    [SerializeField] Text _customSectorName;
    [SerializeField] Text _customSubsectorName;
    [SerializeField] Text _customWorldName;
    [SerializeField] Text _customWorldHex;
    [SerializeField] Text _customWorldUwp;
    [SerializeField] InputField _customSectorNameInput;
    [SerializeField] InputField _customSubsectorNameInput;
    [SerializeField] InputField _customWorldNameInput;
    [SerializeField] InputField _customWorldHexInput;
    public GameObject _initUWP;
    TravellerLocation _worldLocation;
    ImageDownloader _imageDownloader;
    CustomWorldSummary _customWorldSummary;
    World myWorld;
    public Text _SelectSector;
    public Dropdown SectorSelector;
    public string RawSectorName { get; private set; }
    public GameObject worldSearchBar;
    GameObject _sheetScreen;
    

    /// <summary>
    /// Picks the world to show and fills the matching view; the search list and map load always run
    /// at the end, using whatever CurrentSector holds by then.
    /// </summary>
    public void Setup(bool isHomeWorld = true)
    {
        _imageDownloader = gameObject.AddComponent<ImageDownloader>();
        _worldSelectionBtn.isOn = true;

        _worldLocation = null;


        // Tells the map child which world AdjustView should follow.
        _scrollRect.GetComponentInChildren<WorldSelectionScrollableSector>().isHomeWorld = isHomeWorld;

        _sheetScreen = GameObject.Find("Sheet Screen");

        if (isHomeWorld)
        {
            // A missing raw home world sends the panel to the sector named in the selector; if
            // only the resolved HomeWorld is null, myWorld keeps whatever an earlier call left in
            // it.
            if (DataModel.Character.rawCharacter.HomeWorld == null)
            {
                ChangeSector();
            }
            else if (DataModel.Character.HomeWorld != null)
            {
                myWorld = DataModel.Character.HomeWorld;
            }
        }
        else
        {
            // Fills a missing current world from the last journal entry's location, else the home
            // world; if that location's world is custom, CurrentWorld stays null and the final
            // else below switches sector.
            if (DataModel.Character.CurrentWorld == null)
            {
                if (DataModel.Character.JournalEntries().Count > 0)
                {
                    if (DataModel.Character.JournalEntries()[DataModel.Character.JournalEntries().Count - 1].Location != null)
                    {
                        if (!DataModel.Character.JournalEntries()[DataModel.Character.JournalEntries().Count - 1].Location.world.isCustomWorld)
                        {
                            DataModel.Character.CurrentWorld = DataModel.Character.JournalEntries()[DataModel.Character.JournalEntries().Count - 1].Location.world;
                        }
                    }
                    else
                    {
                        DataModel.Character.CurrentWorld = DataModel.Character.HomeWorld;
                    }
                }
                else
                {
                    DataModel.Character.CurrentWorld = DataModel.Character.HomeWorld;
                }
            }
            myWorld = DataModel.Character.CurrentWorld;
        }

        // Custom worlds get the custom view: labels show the padded hex, input fields the raw
        // number, and the creator starts from the saved UWP.
        if (myWorld != null && myWorld.isCustomWorld)
        {
            _customInputBtn.isOn = true;
            RawSectorName = myWorld.SectorName;
            _customSectorName.text = myWorld.SectorName;
            _customSubsectorName.text = myWorld.SubsectorName;
            _customWorldName.text = myWorld.Name;
            _customWorldHex.text = FixHex(myWorld.hexNumber);
            _customWorldUwp.text = myWorld.UWP;
            _initUWP.GetComponent<CustomWorldCreator>().InitialUWP = myWorld.UWP;

            _customSectorNameInput.text = myWorld.SectorName;
            _customSubsectorNameInput.text = myWorld.SubsectorName;
            _customWorldNameInput.text = myWorld.Name;
            _customWorldHexInput.text = myWorld.hexNumber.ToString();
            
        }
        else if (myWorld != null && !myWorld.isCustomWorld)
        {
            RawSectorName = myWorld.SectorName;
            DataModel.Character.CurrentSector = RawSectorName;
            // Selects the dropdown entry whose text equals the sector; with duplicates the last
            // one wins, and with none the selection is unchanged.
            for (int i = 0; i < SectorSelector.options.Count; i++)
            {
                if (SectorSelector.options[i].text == DataModel.Character.CurrentSector)
                {
                    SectorSelector.value = i;
                }
            }
            _sectorName.text = myWorld.SectorName;
            _subsectorName.text = myWorld.SubsectorName;
            _worldName.text = myWorld.Name;
            _worldHex.text = FixHex(myWorld.hexNumber);
            _worldUwp.text = myWorld.UWP;
        }
        else
        {
            ChangeSector();
        }
        // The search list and cache lookup use CurrentSector, while the disk path and download use
        // RawSectorName; the custom branch above only updates RawSectorName.
        worldSearchBar.GetComponent<SearchDropDown>()._worlds = WorldsInSector(DataModel.Character.CurrentSector);
        LoadSectorFromDisk();

    }

    /// <summary>
    /// With the world toggle on, returns the location from the last map callback, which is null
    /// until one fires. With the custom toggle on, it builds a new world on every call and makes it
    /// the character's current world and sector. With neither on, it returns null.
    /// </summary>
    public TravellerLocation CurrentLocation()
    {
        if (_worldSelectionBtn.isOn)
        {
            return _worldLocation;
        }
        if (_customInputBtn.isOn)
        {
            TravellerLocation location = new TravellerLocation();
            location.world = customWorldCreator.CreateWorld();
            // Refreshes the custom labels; this also replaces _worldLocation with one that has no
            // sector.
            OnCustomWorldCreate(location.world);
            DataModel.Character.CurrentWorld = location.world;
            DataModel.Character.CurrentSector = location.world.SectorName;
            return location;
        }
        return null;
    }

    /// <summary>
    /// Looks for the map in order: the character's texture cache by name, a PNG in persistent data,
    /// then the server.
    /// </summary>
    void LoadSectorFromDisk()
    {
        _loaderBackground.gameObject.SetActive(false);

        bool found = false;
        // There is no break, so if several cached textures share the name, each is applied and the
        // last one stays.
        foreach (Texture2D storedSector in DataModel.Character.StoredSectors)
        {
            if (storedSector.name == DataModel.Character.CurrentSector)
            {
                found = true;
                ApplyTexture(storedSector);

                _scrollRect.gameObject.SetActive(true);
            }
        }

        if (!found)
        {
            // The file name comes from RawSectorName, the same name the download saves under.
            string path = DataPathForPNG(RawSectorName);

            // When IS_WEB_GL is true the disk is never read.
            if (IS_WEB_GL || !File.Exists(path))
            {
                LoadSectorFromServer();
            }
            else
            {
                Debug.Log("Loading sector from disk!");
                Byte[] bytes = File.ReadAllBytes(path);
                // The 2x2 size is a placeholder; LoadImage resizes the texture to match the PNG.
                Texture2D texture = new Texture2D(2, 2, TextureFormat.RGB24, false);
                texture.LoadImage(bytes);
                ApplyTexture(texture);
            }
        }

    }

    /// <summary>
    /// Shows the loader and hides the map until OnLoadedFromServer runs. The host comes from
    /// RPGSUITE_MAP_URL when it is set, else the built-in default. The sector name is escaped, e.g.
    /// "My Sector" becomes "My%20Sector".
    /// </summary>
    void LoadSectorFromServer()
    {
        _loaderBackground.gameObject.SetActive(true);
        _scrollRect.gameObject.SetActive(false);

        Debug.Log("Loading sector from server!");
        string url = (System.Environment.GetEnvironmentVariable("RPGSUITE_MAP_URL") ?? "http://travellermap.com") + "/api/poster?sector=" + Uri.EscapeDataString(RawSectorName);
        _imageDownloader.Load(url, OnLoadedFromServer);
    }

    /// <summary>
    /// A null texture only logs, leaving the loader visible and the map hidden. A good texture is
    /// shown, cached by ApplyTexture and saved as a PNG, so later loads come from disk.
    /// </summary>
    void OnLoadedFromServer(Texture2D texture)
    {
        if (texture != null)
        {
            _loaderBackground.gameObject.SetActive(false);
            _scrollRect.gameObject.SetActive(true);
            ApplyTexture(texture);

            if (!IS_WEB_GL)
            {
                byte[] bytes = texture.EncodeToPNG();
                File.WriteAllBytes(DataPathForPNG(RawSectorName), bytes);
            }
        }
        else
        {
            Debug.Log("Can't load the map!");
        }
    }

    /// <summary>
    /// Switches to the sector shown in _SelectSector, resets the world labels to dashes, and
    /// reloads the search list and map; _worldLocation is left as it was.
    /// </summary>
    public void ChangeSector()
    {

        DataModel.Character.CurrentSector = _SelectSector.text;
        _sectorName.text = DataModel.Character.CurrentSector;
        RawSectorName = _sectorName.text;
        _subsectorName.text = "–";
        _worldName.text = "–";
        _worldHex.text = "–";
        _worldUwp.text = "–";



        Debug.Log(DataModel.Character.CurrentSector);
        worldSearchBar.GetComponent<SearchDropDown>()._worlds = WorldsInSector(DataModel.Character.CurrentSector);
        LoadSectorFromDisk();
    }

    /// <summary>
    /// Sizes the image to the texture's pixels so the map scrolls at full size, then names the
    /// texture after CurrentSector so LoadSectorFromDisk can match it in the cache.
    /// </summary>
    void ApplyTexture(Texture2D texture)
    {
        _sector.rectTransform.sizeDelta = new Vector2(texture.width, texture.height);
        _sector.texture = texture;

        texture.name = DataModel.Character.CurrentSector;

        // add the texture to our cache so we don't have to reload it
        if (!DataModel.Character.StoredSectors.Contains(texture))
            DataModel.Character.StoredSectors.Add(texture);
    }

    string DataPathForPNG(string pngName)
    {
        return Application.persistentDataPath + "/" + pngName + ".png";
    }
    /// <summary>
    /// E.g. 307 gives "0307" and 1910 stays "1910"; longer numbers pass unchanged.
    /// </summary>
    string FixHex(int hexNumber)
    {
        string actualHexNumber = hexNumber.ToString();
        while (actualHexNumber.Length < 4)
        { // Let's add the required zeros if the it is shorter than 4 digits
            actualHexNumber = "0" + actualHexNumber;
        }
        return actualHexNumber;
    }

    /// <summary>
    /// CurrentWorld must be set first, because Setup(false) only falls back to the journal or home
    /// world when it is null. Afterwards the search text is cleared and the map is recentred on the
    /// new world.
    /// </summary>
    public void WorldSearchUpdate()
    {
        DataModel.Character.CurrentWorld = worldSearchBar.GetComponent<SearchDropDown>()._selectedWorld;
        Setup( false ); //Updates the sector, as necessary
        worldSearchBar.GetComponent<SearchDropDown>()._searchBar.text = string.Empty;
        _scrollRect.GetComponentInChildren<WorldSelectionScrollableSector>().AdjustView();
    }

    /// <summary>
    /// Uses an exact, case-sensitive match over all loaded worlds; an unknown sector gives an empty
    /// list.
    /// </summary>
    public List<World> WorldsInSector(string sectorName)
    {
        List<World> worlds = new List<World>();
        foreach (World world in DataModel.DataManager.Worlds)
        {
            if (world.SectorName == sectorName)
                worlds.Add(world);
        }
        return worlds;
    }

    #region Callbacks for Hex Clicks
    /// <summary>
    /// Shows placeholder labels until FindData reports found or missing.
    /// </summary>
    public void OnMapWasClicked()
    {
        _subsectorName.text = "Loading...";
        _worldName.text = "Loading...";
        _worldHex.text = "Loading...";
        _worldUwp.text = "Loading...";
    }

    /// <summary>
    /// The location takes RawSectorName as its sector, not world.SectorName, and the hex label is
    /// zero-padded to four digits.
    /// </summary>
    public void OnWorldMetadataWasFound(World world)
    {
        _sectorName.text = world.SectorName;
        _subsectorName.text = world.SubsectorName;
        _worldName.text = world.Name;
        _worldHex.text = string.Format("{0:D4}", world.hexNumber);
        _worldUwp.text = world.UWP;

        _worldLocation = new TravellerLocation();
        _worldLocation.Sector = RawSectorName;
        _worldLocation.world = world;
    }

    /// <summary>
    /// Unlike map picks, this location has no sector set.
    /// </summary>
    public void OnCustomWorldCreate(World world)
    {
        _customSectorName.text = world.SectorName;
        _customSubsectorName.text = world.SubsectorName;
        _customWorldName.text = world.Name;
        _customWorldHex.text = string.Format("{0:D4}", world.hexNumber);
        _customWorldUwp.text = world.UWP;

        _worldLocation = new TravellerLocation();
        _worldLocation.world = world;
    }

    /// <summary>
    /// With no world at the clicked hex, the location holds only the sector and the hex.
    /// </summary>
    public void OnWorldMetadataMissing(int xCoord, int yCoord)
    {
        _subsectorName.text = "???";
        _worldName.text = "None";
        _worldHex.text = string.Format("{0:D2}{1:D2}", xCoord, yCoord);
        _worldUwp.text = "None";

        _worldLocation = new TravellerLocation();
        _worldLocation.Sector = RawSectorName;
        // Stored as the hex number, e.g. 3,7 gives 307, which NameFromLocation pads back to "0307".
        _worldLocation.Hex = xCoord * 100 + yCoord;
    }
    #endregion

    #region Events
    public void OnSearchTextChanged()
    {
        UpdateView();
    }

    /// <summary>
    /// Both toggles are read each time, so switching hides the other view; going back to world
    /// selection reloads the sector from _SelectSector.
    /// </summary>
    public void OnTypeToggles()
    {
        _worldContent.SetActive(_worldSelectionBtn.isOn);
        _scrollRect.gameObject.SetActive(_worldSelectionBtn.isOn);

        if (_worldSelectionBtn.isOn)
            ChangeSector();

        _customContent.SetActive(_customInputBtn.isOn);
        _viewCustomWorld.SetActive(_customInputBtn.isOn);
    }
    #endregion
}
