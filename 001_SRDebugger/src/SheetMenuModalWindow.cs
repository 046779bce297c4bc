/*
 * Builds the character sheet menu in Awake by cloning a hidden template button once per option,
 * each with its own click action. The options cover editing the basics, picking an avatar image,
 * switching character and opening the encyclopedia. On every platform except Android, export, PDF,
 * settings and store entries are added as well. The navigation manager and shared data model are
 * fetched from the Locator in OnEnable, and Setup supplies the avatar view, so the actions rely on
 * both having happened before a click. Logout and exit save the character and close the data model
 * before leaving.
 */
using com.torbelio.Traveller;
using com.torbelio.Traveller.utility;
using SimpleFileBrowser;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SheetMenuModalWindow : ModalWindowInstant
{
    AvatarVC _avatar;
    NavigationManager _navManager;
    IDataModel _dataModel;

    [SerializeField] private Button templateOption;

    protected override void Awake()
    {
        // The template stays hidden; only its clones, made under the same parent, are shown.
        templateOption.gameObject.SetActive(false);

        AddOption("Edit Character Basics", () =>
        {
            _navManager.ShowModalWindow(ModalID.BASIC_INFO);  
        });

        AddOption("Load Image for Avatar", () =>
        {
            // The current avatar bytes are passed as a one-item list to the image selection
            // window. Whatever image is chosen comes back through the avatar view's
            // ShowAvatarImage.
            var currentPngBytes = new List<byte[]>();
            currentPngBytes.Add(_dataModel.Character.LoadAvatar());


            Action<ModalWindow> callbackOnShow = (window) =>
            {
                (window as ImageSelectionModalWindow).Setup(currentPngBytes, _avatar.ShowAvatarImage);
            };
            _navManager.ShowModalWindow(ModalID.SELECT_IMAGE, callbackOnShow);
        });

        AddOption("Load Different Character", () =>
        {
            // The character is saved before navigating to the selection screen.
            _dataModel.Character.SaveInstantly();
            _navManager.GoTo(ScreenID.CharacterSelection);
        });

        AddOption("Open Encyclopedia", () =>
        {
            // The search is initialised with the data manager before the encyclopedia canvas is
            // activated.
            FFD_MasterLink.Instance.encyclopediaCanvas.GetComponent<AutocompleteSearch>().Init(_dataModel.DataManager);

            OnCloseBtn();
            FFD_MasterLink.Instance.encyclopediaCanvas.gameObject.SetActive(true);
        });

            if (Application.platform != RuntimePlatform.Android)
            {
            AddOption("Export Character", () =>
            {
                OnExportCharacterButton();
            });

            AddOption("Create PDF", () =>
            {
                Log.Debug("EXPORTING CHARACTER");
                CloseWindow();
                FFD_MasterLink.Instance.characterSheetSelectionScreen.Show(_avatar, true);
            });


            AddOption("Settings", () =>
            {
                this.OnCloseBtn();

                FFD_MasterLink.Instance.graphicsSettingsController.Show();

            });


            AddOption("Store", () => {
                this.OnCloseBtn();
                FFD_MasterLink.Instance.storeScreen.Show();
            });



        }
    }

    private void OnCharacterExport(string[] filenames)
    {
        Utility.ExportCharacter(_dataModel.Character.rawCharacter,filenames[0]);
    }

    void AddOption(string title, UnityAction action)
    {
        Button item = Instantiate(templateOption, templateOption.transform.parent);
        item.gameObject.SetActive(true);

        item.gameObject.GetComponentInChildren<Text>().text = title;
        item.onClick.AddListener(action);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        _navManager = Locator.L.Request(new ReqNavigationManager());
        _dataModel = Locator.L.Request(new ReqSharedDataModel());

    }

    public void Setup(AvatarVC avatar)
    {
        _avatar = avatar;
    }

    public void OnLogoutBtn()
    {
        // Saving comes before OnClosing and before navigation; OnExitBtn repeats the same two
        // steps before quitting.
        _dataModel.Character.Save(true);
        _dataModel.OnClosing();

        _navManager.GoTo(ScreenID.Login);
    }

    public void OnExitBtn()
    {
        _dataModel.Character.Save(true);
        _dataModel.OnClosing();

        Application.Quit();
    }

    private enum FileameDetails
    {
        NONE,
        BLACK_AND_WHITE
    }

    /// <summary>
    /// Builds a path in the user directory from the character name, the current time formatted as
    /// "yy-MM-dd_HH-mm", an optional "_bw" suffix for black and white, and the extension, which
    /// defaults to "pdf".
    /// </summary>
    private string PdfFilepath(int pageNr, FileameDetails addDetail = FileameDetails.NONE, string extension = "pdf")
    {
        var filename = _dataModel.Character.Name + "_" + System.DateTime.Now.ToString("yy-MM-dd_HH-mm");

        if (addDetail != FileameDetails.NONE)
        {
            switch (addDetail)
            {
                case FileameDetails.BLACK_AND_WHITE:
                    {
                        filename += "_bw";
                        break;
                    }
            }
        }

        filename += ("." + extension);

        var userDir = UserDirectory();

        // Every character that is invalid in a file name on the current platform is removed from
        // the whole name, including the character's name; e.g. a name containing a slash loses the
        // slash.
        filename = System.IO.Path.GetInvalidFileNameChars()
            .Aggregate(filename, (current, c) => current.Replace(c.ToString(), string.Empty));

        return System.IO.Path.Combine(userDir, filename);
    }

    private string UserDirectory()
    {
        // The folder sits under the user's documents folder and is created when missing, so
        // callers can write into it directly.
        var path = System.IO.Path.Combine(System.Environment.
            GetFolderPath(System.Environment.SpecialFolder.MyDocuments),
            "TravellerCharacterSheets");

        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }

        return path;
    }

    public IDataModel GetDataModel()
    {
        return _dataModel;
    }

    public void OnExportCharacterButton()
    {
        InitialPathForCurrentOS();
        FileBrowser.SetDefaultFilter(".tchjson");
        FileBrowser.SetFilters(false, ".tchjson");

        // The success callback exports to the first returned path; cancelling does nothing.
        FileBrowser.ShowSaveDialog(
        (paths) => { ExportCharacterTo(paths[0]); },
        () => { return; },
        false,
        false,
        InitialPathForCurrentOS(),
        "Export Character",
        "Save");
    }

    string InitialPathForCurrentOS()
    {
        // Each listed platform starts the dialog on the desktop; any other platform throws instead
        // of opening the browser.
        if (Application.platform == RuntimePlatform.Android) {
            return System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory);
        }
        if (Application.platform == RuntimePlatform.LinuxPlayer) {
            return System.Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
        }
        if (Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor) {
            return System.Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
        }
        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor) {
            return System.Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
        }

        throw new Exception("File Browser is not configured for this platform: " + Application.platform.ToString());
        

    }

    public void ExportCharacterTo (string path)
    {
        Utility.ExportCharacter(_dataModel.Character.rawCharacter, path);
    }

}
