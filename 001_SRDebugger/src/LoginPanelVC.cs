/*
 * Drives the login form: it checks the typed credentials, runs the data manager login on a new
 * thread and turns the results into screen updates. The login callback only stores its results and
 * sets loginComplete; Update then runs MainThreadProcessLogIn. That method compares the app
 * version with the account record and either greets the user or shows an error and restores the
 * form. When the data manager raises Ready, OnReady hands it to App and the store screens, checks
 * for the product license token and opens the addressables panel. Download progress events drive
 * the loading bar while the manager is online.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using com.torbelio.DCS.UI;
using UnityEngine;
using UnityEngine.UI;
using RPGSuiteCloud;
using com.torbelio.Traveller;
using com.torbelio.Traveller.DataModel;
using System.Security.Cryptography;
using System.Threading;

using DataModelManager = com.torbelio.Traveller.DataManager;
using com.torbelio.Traveller.utility;

public class LoginPanelVC : UpdatableVC
{
    /// <summary>
    /// This token is looked up in OnReady; when none is found, the user gets a purchase hint but
    /// still goes on to the addressables panel.
    /// </summary>
    private static readonly Guid DCS_ProductLicenseTokenID = new Guid("14638060-f518-420e-b02d-1babf924eaa6");

    [SerializeField]
    private LoginScreen _screen;
    
    [SerializeField]
    private Text _version;
    
    [SerializeField]
    private InputField _login;
    
    [SerializeField]
    private InputField _password;

    private ClientSettings _settings;
    private CredentialsManager _credentials;
    private LauncherChecker _launcherChecker;
	
	/// <summary>
	/// This is per-attempt download state: ActualLogin resets all six fields at the start of each
	/// attempt, and OnDownloadCompleted sets the two completion flags.
	/// </summary>
	private long _downloadedBytesLicensed;
	private long _totalBytesLicensed;
	private bool _licensedCompleted;
	
	private long _downloadedBytesNonLicensed;
	private long _totalBytesNonLicensed;
	private bool _nonLicensedCompleted;
    private float lastPercent;
    /// <summary>
    /// This is the handoff from OnLoggedIn to Update: the callback fills record, feedback and
    /// _dataManager first and sets this flag last, and Update clears it after processing.
    /// </summary>
    bool loginComplete = false;
    DataModelManager _dataManager;
    UserAccessRecord record;
    string feedback;
    
    private void Update() 
    {
        // Return takes the same path as the login button, including its length check, and like the
        // button it does nothing while input is disabled, as it is while a login loads.
        if(Input.GetKeyDown(KeyCode.Return) && UnityEngine.EventSystems.EventSystem.current != null)
        {
            OnLoginBtn();
        }
        // Checked every frame, so login results are handled here in Update rather than inside the
        // login callback.
        if(loginComplete)
        {
            MainThreadProcessLogIn(record, feedback);
            loginComplete = false;
        }
    }


    protected override void Awake()
    {
        base.Awake();
   }

    protected override void OnEnable()
    {
        base.OnEnable();
                
        _version.text = "v." + RPGSuiteVersions.bundle + " - " + RPGSuiteVersions.buildDate;

        // Don't run launcher checker on android or ios
        if(_launcherChecker == null && Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer)
        {
            // Made once per component; constructing it checks when the launcher last ran and may
            // start it.
            _launcherChecker = new LauncherChecker();            
        }

        if (_credentials == null)
        {
            _credentials = new CredentialsManager();
        }

        // A CryptographicException while reading stored credentials is logged and ignored, so the
        // form still opens and the user types the credentials instead.
        try
        {
            _credentials.UseStoredCredentials(_login, _password);
        }
        catch(CryptographicException e)
        {
            Debug.Log("CryptographicException thrown. Proceeding without autofilling credentials");
        }
        
        App.DestroyDataManager();
    }

    public Canvas errorPopUp_anotherRPGSuiteAppIsRunning;
    public Canvas mainCanvas;
    public void OnLoginBtn()
    {
        // Each field needs at least two characters; a one-letter username, for example, shows the
        // yellow hint instead of starting a login.
        if(_login.text.Length > 1 && _password.text.Length > 1)
        {          
            try
            {
                Login();
            }
            catch(MultipleDataManagerException e)
            {
                // Another data manager is running: the main canvas is hidden, input and the
                // loading panel are reset, and the pop-up is shown until OnOKPressed reverses it.
                this.mainCanvas.enabled = false;
                App.EnableInput();
                _screen.ShowLoadingPanel(false);
                this.errorPopUp_anotherRPGSuiteAppIsRunning.gameObject.SetActive(true);
            }            
        }
        else
        {
            ShowError("Please enter username and password!", HintIcon.Yellow);
        }
    }

    public void OnOKPressed()
    {
        this.errorPopUp_anotherRPGSuiteAppIsRunning.gameObject.SetActive(false);
        this.mainCanvas.enabled = true;
    }

    public void OnSignupBtn()
    {
        Application.OpenURL("http://store.example/shop/register/");
    }

    private void Login()
    {
        // Input stays disabled and the loading panel stays up; they are turned back only in the
        // failure branches of MainThreadProcessLogIn and in the multiple-data-manager handlers.
        App.DisableInput();
        _screen.ShowLoadingPanel(true);
        _settings = new ClientSettings
        {
            LogonType = RPGSuiteCloud.LogonType.WordPress,
            WordPressUsername = _login.text,
            WordPressPassword = _password.text
        };
        // ActualLogin starts after a 0.1-second wait, so the loading panel is active before the
        // login work begins.
        StartCoroutine(WaitThenLogin(0.1f, ActualLogin));        
    }

    IEnumerator WaitThenLogin(float time, Action actualLogin)
    {    
        yield return new WaitForSeconds(time);
        actualLogin();    
    }

    public void OnLoginTestBtn()
    {
    }

    private void ActualLogin()
    {
        _licensedCompleted = false;
        _downloadedBytesLicensed = 0;
        _totalBytesLicensed = 0;
        
        _nonLicensedCompleted = false;
        _downloadedBytesNonLicensed = 0;
        _totalBytesNonLicensed = 0;
        
        // Mac, Windows and Linux derive CustomPath from persistentDataPath; other platforms except
        // iOS use persistentDataPath as it is, and iOS leaves CustomPath unchanged.
        if(IsThisMac() || IsThisWindows() || IsThisLinux())
        {
            string newPath = Application.persistentDataPath;
            if(IsThisMac())
            {
                // Drops one character at a time until the path ends with Library, then adds the
                // Application Support folder; for example, .../Library/Application Support/A/B
                // becomes .../Library/Application Support.
                while(!newPath.EndsWith("Library", StringComparison.Ordinal))
                {
                    newPath = newPath.Remove(newPath.Length - 1);
                }
                newPath = newPath + "/Application Support";
  
            }
            else
            {
                newPath = newPath.Remove(newPath.Length - "/TorbeLio/DigitalCharacterSheet".Length);
                // '/TorbeLio/DigitalCharacterSheet' are automatically added to the CustomPath
            }
            Debug.Log("CUSTOM PATH AFTER TRIMMING: " + newPath);
            DataModelManager.CustomPath = newPath;
        }
        else if(!Application.platform.Equals(RuntimePlatform.IPhonePlayer))
        {
            DataModelManager.CustomPath = Application.persistentDataPath;
        }
        Debug.Log("DataManager.CustomPath: " + DataModelManager.CustomPath);

        Api.SetProvider(ApiProviderType.WordPress);

        Api.SetLogging(false);
        Debug.Log("(using debug.log()) CUSTOM PATH: " + DataModelManager.CustomPath);
        System.Console.WriteLine("CUSTOM PATH: " + DataModelManager.CustomPath);

        //THREAD BEGIN
        loginComplete = false;
        try
        {
            // LogIn runs on a new thread. This catch only sees exceptions raised while the thread
            // is created or started, or while Ready is subscribed; the thread catches what LogIn
            // throws and shows it on the main thread.
            new System.Threading.Thread(() => {
                try
                {
                    DataModelManager.LogIn(_settings, OnLoggedIn);
                }
                catch(MultipleDataManagerException e)
                {
                    App.InvokeFromQueue(() =>
                    {
                        this.mainCanvas.enabled = false;
                        App.EnableInput();
                        _screen.ShowLoadingPanel(false);
                        this.errorPopUp_anotherRPGSuiteAppIsRunning.gameObject.SetActive(true);
                    });
                }
            }
            ).Start();            
            // Removing before adding keeps exactly one OnReady subscription, however many login
            // attempts run.
            DataModelManager.Ready -= OnReady;
            DataModelManager.Ready += OnReady;
        }
        catch(MultipleDataManagerException e)
        {
            this.mainCanvas.enabled = false;
            App.EnableInput();
            _screen.ShowLoadingPanel(false);
            this.errorPopUp_anotherRPGSuiteAppIsRunning.gameObject.SetActive(true);
        }
        //THREAD END
    }
    /// <summary>
    /// Stores the results and sets the flag last; all UI work waits for Update, on the main thread.
    /// </summary>
    void OnLoggedIn(DataModelManager dm, UserAccessRecord record, string feedback)
    {   
        this.record = record;
        this.feedback = feedback;
        this._dataManager = dm;
        Debug.Log("Login complete -- storing login results");
        loginComplete = true;
    }
    void MainThreadProcessLogIn(UserAccessRecord record, string feedback)
    {
        // Download events are hooked only for an online manager, and OnReady unhooks them under
        // the same check.
        if(_dataManager!=null)
        {        
            if(_dataManager.OnlineStatus == DataModelManager.LogonStatus.Online)
            {
                _dataManager.DownloadProgress += OnDownloadProgress;
                _dataManager.DownloadComplete += OnDownloadCompleted;
            }
        }
        
        // Success returns early and leaves the loading panel up for OnReady. The outdated-version
        // and null-record branches fall through to delete stored credentials, hide the loading
        // panel and re-enable input.
        App.InvokeFromQueue(() =>
        {            
            if(record != null)
            {
                // The bundle version is read as a float with a decimal point, whatever the
                // machine's culture. For example, "1.5" becomes 1.5, which is compared with the
                // record's minimum.
                float currentAppVersion = float.Parse(RPGSuiteVersions.bundle, System.Globalization.CultureInfo.InvariantCulture);
                // For example, bundle version 1.5 against a minimum of 1.6 closes the data
                // manager, shows the red update hint and opens the download page.
                if(currentAppVersion >= record.minimum_game_version_supported)
                {
                    Debug.Log("Logged In!");
                    _screen.ShowGreeting(feedback);
                    _credentials.StoreCurrentCredentials(_settings);
                    return;
                }
                else
                {
                    Debug.LogFormat(">>> appVersion: {0}, while minSupported: {1} ", currentAppVersion, record.minimum_game_version_supported);
                    _dataManager.OnClosing();
                    _dataManager = null;
                    String obsoleteMessage = "Please update! Login at store.example to download a new version.";
                    ShowError(obsoleteMessage, HintIcon.Red);
                    Application.OpenURL("https://store.example/Download/");
                }
            }
            else
            {
                ShowError(feedback, HintIcon.Red);
            }
            this._credentials.DeleteStoredCredentials();
            this._screen.ShowLoadingPanel(false);
            App.EnableInput();
        });
    }

    void OnReady(object sender, System.EventArgs e)
    {
        // Unsubscribes itself first, so each subscription made in ActualLogin handles one Ready
        // event.
        DataModelManager.Ready -= OnReady;
        StoreScreen.dm = _dataManager;
        FreeVersionCanvasController.dm = _dataManager;
        StartMenuInitializer.Instance.freeVersionCanvasController.Show();

        if(_dataManager != null)
{
            if(_dataManager.OnlineStatus == DataModelManager.LogonStatus.Online)
            {
                _dataManager.DownloadProgress -= OnDownloadProgress;
                _dataManager.DownloadComplete -= OnDownloadCompleted;
            }

            App.AssignDataManager(_dataManager);
            Debug.Log("Download complete");

            _dataManager.GetAsset<ProductLicenseToken>(DCS_ProductLicenseTokenID);
            _dataManager.GetAsset<ProductLicenseToken>("Digital Character Sheet");
            
            App.InvokeFromQueue(() =>
            {
                // A missing token shows the green purchase hint and opens the shop page, but the
                // loading panel is hidden and the addressables panel is opened either way.
                if(_dataManager.GetAsset<ProductLicenseToken>(DCS_ProductLicenseTokenID) == null)
                {
                    Debug.Log("DataManage ProductLicenseToken == null");
                    ShowError("Almost done... Please purchase the DCS. Your support helps. Thank you!", HintIcon.Green);
                    Application.OpenURL("http://store.example/shop/digital-character-sheet-dcs/");
                }
                this._screen.ShowLoadingPanel(false);
                this._screen.ShowAddressablesPanel(true, _dataManager);
            });
        }
    }

    void OnDownloadProgress(object sender, DownloadProgressEventArgs arguments)
    {
        string message = arguments.LastDownloadName;
        // A null or empty download name falls back to "LOADING".
        if(string.IsNullOrEmpty(message))
        {
            message = "LOADING";
        }

        App.InvokeFromQueue(() =>
        {
           // A zero total skips the update; otherwise the ratio becomes a whole percent, so 512 of
           // 2048 bytes gives 25.
           if(arguments.TotalBytes > 0)
           {
               this._screen.UpdateLoadingPercentage(Mathf.RoundToInt((float)arguments.BytesDownloaded/arguments.TotalBytes*100), message);
           }            
        });
        
    }

    bool ShowPercents()
    {
        return true;
    }
    
    void OnDownloadCompleted(object sender, DownloadCompleteEventArgs arguments)
    {
        // Marks which asset set has finished syncing; other asset types change nothing.
        if(arguments.AssetType == AssetType.Licensed)
        {
            Debug.LogFormat("Licensed Assets Synched.");
            _licensedCompleted = true;
        }
        else if(arguments.AssetType == AssetType.NonLicensed)
        {
            Debug.LogFormat("NonLicensed Assets Synched.");
            _nonLicensedCompleted = true;
        }
    }
    
    private void ShowError(string text, HintIcon color)
    {
        // Queued through App.InvokeFromQueue so the login callbacks can call it too. The setup
        // casts the window, so ModalID.HINT has to open a HintModalWindow.
        App.InvokeFromQueue(() =>
        {
            Action<ModalWindow> setup = (ModalWindow window) =>
            {
                ((HintModalWindow)window).Setup(color, text);
            };
            NavManager.ShowModalWindow(ModalID.HINT, setup);            
        });
    }
    
    /// <summary>
    /// Editor and standalone player both count for each of these platform checks.
    /// </summary>
    private bool IsThisMac()
    {
        return Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer;
    }

    private bool IsThisWindows()
    {
        return Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer;
    }

    private bool IsThisLinux()
    {
        return Application.platform == RuntimePlatform.LinuxEditor || Application.platform == RuntimePlatform.LinuxPlayer;
    }
}
