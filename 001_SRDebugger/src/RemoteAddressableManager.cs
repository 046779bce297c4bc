/*
 * Loads a remote Addressables content catalog chosen by platform, finds the resource locations for
 * a set of labels and downloads their dependencies while showing progress. Each step starts the
 * next one when it completes. Initialize gathers the labels and starts the catalog load, the
 * catalog load then loads the locations, and the location load stores them and starts the
 * download. isProcessingComplete turns true when the download finishes.
 * InstantiateAddressableModel uses the stored locations, so it depends on the location step having
 * succeeded. A failed catalog or location step is logged and the chain stops there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.torbelio.Traveller;
using com.torbelio.Traveller.DataModel;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;

public class RemoteAddressableManager : MonoBehaviour
{
    public ProgressIndicator progressIndicator;

    /// <summary>
    /// Returns a new list copied from the label set, which is what the location lookup receives.
    /// </summary>
    public IList<string> Labels => labels.ToList();

    private static RemoteAddressableManager _instance;
    public static RemoteAddressableManager Instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType<RemoteAddressableManager>();
                // instantiate the manager from its prefab if it doesn't exist in the scene
                if (!_instance)
                {
                    // If the scene has no manager, instantiates the prefab stored under Resources
                    // instead.
                    _instance = Instantiate((GameObject)Resources.Load("prefabs/AddressablesManager")).GetComponent<RemoteAddressableManager>();
                }
            }
            return _instance;
        }
    }

    private string cataloguePath;
    private List<IResourceLocation> locations;

    private readonly string OSX_PATH = "https://assets.example/StandaloneOSX/catalog_2021.12.14.22.12.37.json";
    private readonly string WINDOWS_PATH = "https://assets.example/StandaloneWindows64/catalog_2021.12.14.22.30.30.json";
    private readonly string LINUX_PATH = "https://assets.example/StandaloneLinux64/catalog_2021.12.14.22.35.46.json";
    private readonly string ANDROID_PATH = "https://assets.example/Android/catalog_2021.12.15.17.41.14.json";
    [HideInInspector]
    public bool isProcessingComplete = false;

    void Awake()
    {
        // Each manager that wakes replaces the cached instance and survives scene loads.
        _instance = this;
        DontDestroyOnLoad(this);
    }

    public void Initialize(params string[] addressableLabels) {
        foreach (var label in addressableLabels)
        {
            labels.Add(label);
        }
        LoadAddressableCatalogue(GetCataloguePath());
    }

    /// <summary>
    /// Labels come from every license token whose AddressableLabels array is set. Null or empty
    /// entries are skipped, "human" is always added, and the set drops duplicates.
    /// </summary>
    public void Initialize(DataManager dm) {
        foreach (var labels in dm.GetAsset<ProductLicenseToken>(p => p.AddressableLabels != null).Select(p => p.AddressableLabels).ToList())
        {
            for (int i = 0; i < labels.Length; i++)
            {
                if (labels[i] != null && labels[i] != "")
                    this.labels.Add(labels[i]);
            }
        }

        labels.Add("human");

        LoadAddressableCatalogue(GetCataloguePath());
    }

    /// <summary>
    /// A set, so labels added by repeated Initialize calls are each kept once.
    /// </summary>
    private HashSet<string> labels = new HashSet<string>();

    /// <summary>
    /// Loads the GameObject for the given resource location name and passes it to the callback
    /// </summary>
    /// <param name="resourcelocationPrefabName"></param>
    public IEnumerator InstantiateAddressableModel(string resourcelocationPrefabName, Action<GameObject> onInstantiationComplete, bool hasCareer = false)
    {
        // Matches on a substring of the primary key and takes the first hit in location order, so
        // a short name can match a longer key. With no hit the location is null.
        var rl = GetResourceLocationFromList(resourcelocationPrefabName);
        var handleGameObject = Addressables.LoadAssetAsync<GameObject>(rl);
        while (!handleGameObject.IsDone)
        {
            // Polls every tenth of a second rather than every frame until the load finishes. The
            // callback then receives the loaded prefab itself, not an instance of it.
            yield return new WaitForSeconds(0.1f);
        }

        onInstantiationComplete.Invoke(handleGameObject.Result);
    }

    private IResourceLocation GetResourceLocationFromList(string resourcelocationPrefabName) =>
         locations.Where(location => location.PrimaryKey.Contains(resourcelocationPrefabName)).FirstOrDefault();

    /// <summary>
    /// Picks the catalog for the running platform, with editor and player sharing one entry. Any
    /// other platform falls back to the Windows catalog and logs an error.
    /// </summary>
    private string GetCataloguePath()
    {
        string p;

        switch (Application.platform)
        {
            case RuntimePlatform.WindowsEditor:
            case RuntimePlatform.WindowsPlayer:
                p = WINDOWS_PATH;
                break;
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.OSXPlayer:
                p = OSX_PATH;
                break;
            case RuntimePlatform.LinuxEditor:
            case RuntimePlatform.LinuxPlayer:
                p = LINUX_PATH;
                break;
            case RuntimePlatform.Android:
                p = ANDROID_PATH;
                break;
            default:
                Debug.LogError("Application Platform not detected! Defaulting to Windows PLayer, please update your addressable paths or rebuild and deploy them for your Platform!");
                p = WINDOWS_PATH;
                break;
        }
        // When the environment variable is set, its value replaces the default host prefix, so the
        // same catalog file is fetched from that host instead.
        return p.Replace("https://assets.example", System.Environment.GetEnvironmentVariable("RPGSUITE_ASSETS_URL") ?? "https://assets.example");
    }

    private void LoadAddressableCatalogue(string path)
    {
        //load content catalog
        Addressables.LoadContentCatalogAsync(path).Completed += OnLoadCatalogComplete;
    }
    private void OnLoadCatalogComplete(AsyncOperationHandle<UnityEngine.AddressableAssets.ResourceLocators.IResourceLocator> obj)
    {
        Debug.Log($"loadCatalogsCompleted ==> {obj.Status}");

        if (obj.Status == AsyncOperationStatus.Succeeded)
        {
            LoadResourceLocation();
        }
        else
        {
            Debug.LogError("LoadCatalogsCompleted is failed");
        }

    }
    private void LoadResourceLocation()
    {
        Debug.Log("LoadResourceLocation");
        // Union mode returns locations that match any of the labels, not only those that match all
        // of them.
        Addressables.LoadResourceLocationsAsync(Labels, Addressables.MergeMode.Union)
            .Completed += OnResourceLocationsLoaded;
    }

    private void DownloadDependencies()
    {
        Debug.Log("DownloadDependencies");
        // Downloads everything the stored locations depend on. Both the progress coroutine and the
        // completion handler watch this same handle.
        var downloadAsync = Addressables.DownloadDependenciesAsync(locations);
        StartCoroutine(DisplayProgressAsync(downloadAsync));

        downloadAsync.Completed += (operationHandle) =>
            {
                // Set on completion, whatever the download's status.
                isProcessingComplete = true;
            };
    }

    void OnResourceLocationsLoaded(AsyncOperationHandle<IList<IResourceLocation>> obj)
    {
        Debug.Log($"OnResourceLocationsLoaded ==> {obj.Status}");

        if (obj.Status == AsyncOperationStatus.Succeeded)
        {
            // Copies the result into a new list that later lookups search.
            locations = new List<IResourceLocation>(obj.Result);
            DownloadDependencies();
        }
        else
        {
            Debug.LogError("OnResourceLocationsLoaded is failed");
        }
    }

    private IEnumerator DisplayProgressAsync(AsyncOperationHandle handle)
    {
        while (!handle.IsDone)
        {
            // Reads the download fraction each frame and passes it to the indicator.
            var status = handle.GetDownloadStatus();
            progressIndicator.UpdateProgress(status.Percent);
            yield return null;
        }

        // Make sure the indicator is complete
        progressIndicator.UpdateProgress(1f);
        yield return null;
    }
}
