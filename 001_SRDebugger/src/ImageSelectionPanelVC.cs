/*
 * Drives the portrait picker popup: Setup takes the caller's list of PNG byte arrays, one per tab,
 * picks the single-image or tabbed layout from its count, and resets to the file source and the
 * first tab. Images arrive either from a file browser dialog run as a coroutine or from a per-tab
 * ImageDownloader. Both paths write into the active tab's slot of that same list and refresh the
 * preview. The list is held by reference, so the caller sees every slot that gets replaced. In
 * single-image mode a file pick also replaces the character's thumbnail asset.
 */
using System.Collections;
using System.Collections.Generic;
using com.torbelio.DCS.UI;
using com.torbelio.Traveller;
using com.torbelio.Traveller.DataModel;
using SimpleFileBrowser;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup for choosing a character portrait from a file or a web address. It keeps one PNG byte
/// array per tab; a file pick is saved as the character's thumbnail only when it holds a single image.
/// </summary>
public class ImageSelectionPanelVC : UpdatableVC
{
     #region Create Character Sheet Screen Nodes

     [SerializeField] private Text _title;
     [SerializeField] private GameObject _bigBackground;
     [SerializeField] private GameObject _smallBackground;
     [SerializeField] private GameObject _tabsHolder;
     [SerializeField] private List<ColoredToggleVC> _tabToggles;

     [SerializeField] private RectTransform _movingContent;
     [SerializeField] private Toggle _fileToggle;
     [SerializeField] private Toggle _urlToggle;
     [SerializeField] private RawImage _preview;
     [SerializeField] private InlineLoaderVC _spinner;
     [SerializeField] private InputField _urlInput;
     [SerializeField] private GameObject _loadFromURLBtnMask;
     [SerializeField] private GameObject _selectFileBtnMask;
     [SerializeField] private ColoredSelectableVC _applyBtn;
     [SerializeField] private ColoredSelectableVC _cancelBtn;

     #endregion Create Character Sheet Screen Nodes

     public List<byte[]> CurrentPngBytes { get; private set; }

     private IDataModel dataModel;
     private IImagePicker _imagePicker;
     private List<ImageDownloader> _imageDownloaders;

     protected override void Awake()
     {
          base.Awake();
          // One downloader per tab, up to five, so loads started on different tabs run on separate
          // components; FindTabIndex scans the same five toggles.
          _imagePicker = gameObject.AddComponent<ImagePickerFileBrowser>();
          _imageDownloaders = new List<ImageDownloader>();

          for (var i = 0; i < 5; i++)
          {
               _imageDownloaders.Add(gameObject.AddComponent<ImageDownloader>());
          }
     }

     public void Setup(List<byte[]> currentPngBytes)
     {
          // The list itself is stored, not copied, so the slot writes below land in the caller's
          // list.
          CurrentPngBytes = currentPngBytes;
          // A count of one hides the tabs and uses the compact background and button positions;
          // any other count shows the tab strip.
          if (CurrentPngBytes.Count == 1) {
               _title.text = "SELECT IMAGE";
               _title.GetComponent<RectTransform>().anchoredPosition = new Vector2(78f,-32f);
               _bigBackground.SetActive(false);
               _smallBackground.SetActive(true);
               _tabsHolder.SetActive(false);
               _movingContent.anchoredPosition = Vector2.zero;
               _applyBtn.GetComponent<RectTransform>().anchoredPosition = new Vector2(62f,-106f);
               _cancelBtn.GetComponent<RectTransform>().anchoredPosition = new Vector2(138f,-106f);
          } else {
               _title.text = "SELECT IMAGES";
               _title.GetComponent<RectTransform>().anchoredPosition = new Vector2(78f,-5f);
               _bigBackground.SetActive(true);
               _smallBackground.SetActive(false);
               _tabsHolder.SetActive(true);
               _movingContent.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f,-14f);
               _applyBtn.GetComponent<RectTransform>().anchoredPosition = new Vector2(104f,-134f);
               _cancelBtn.GetComponent<RectTransform>().anchoredPosition = new Vector2(180f,-134f);
          }
          _spinner.gameObject.SetActive(false);
          _fileToggle.isOn = true;
          _tabToggles[0].IsOn = true;
          // Applies the file-source state just set, so the URL input and button masks match it.
          OnFileSourceToggle();
     }
     public void OnTabToggle()
     {
          ShowForTab(FindTabIndex());
     }

     /// <summary>
     /// Decodes the tab's stored bytes into a fresh texture for the preview; a null or empty slot
     /// shows a blank dark blue preview instead.
     /// </summary>
     private void ShowForTab(int index) {
          if (CurrentPngBytes[index] != null && CurrentPngBytes[index].Length > 0)
          {
               // The 4x4 size is a placeholder; LoadImage resizes the texture to the decoded
               // image.
               var texture = new Texture2D(4, 4, TextureFormat.RGBA32, false);
               texture.LoadImage(CurrentPngBytes[index]);
               _preview.rectTransform.sizeDelta = X_UnityUI.CalcRawImageSize(texture, new Vector2(100, 100));
               _preview.texture = texture;
               _preview.color = Color.white;
          }
          else
          {
               _preview.texture = null;
               _preview.color = UIColorValues.Color(UIColor.BLUE_DARK);
          }
     }


     public void OnFileSourceToggle()
     {
          // The URL input shows only in URL mode, and each mask follows its own toggle.
          _urlInput.gameObject.SetActive(_urlToggle.isOn);
          _loadFromURLBtnMask.SetActive(_urlToggle.isOn);
          _selectFileBtnMask.SetActive(_fileToggle.isOn);
     }

     public void OnPickFileFromDiskBtn()
     {
          OnLoadNewImage();
     }

     public void OnLoadFromURLBtn()
     {


          // Stays visible until the load callback runs, whether or not an image came back.
          _spinner.gameObject.SetActive(true);
          var url = _urlInput.text;
          // The load runs on the downloader of the active tab, and its result is written back to
          // that same tab's slot, even when another tab is active by the time it arrives.
          var tabIndex = FindTabIndex();
          _imageDownloaders[tabIndex].Load(url, texture => OnImageLoaded(texture, tabIndex));
     }

     private void OnImageLoaded(Texture2D texture, int tabIndex)
     {
          _spinner.gameObject.SetActive(false);
          if (texture != null)
          {
               // The preview shows the image only while its tab is still the active one.
               if (tabIndex == FindTabIndex())
               {
                    _preview.rectTransform.sizeDelta = X_UnityUI.CalcRawImageSize(texture, new Vector2(100, 100));
                    _preview.texture = texture;
                    _preview.color = Color.white;
               }
               // Re-encoded as PNG, so the slot holds PNG bytes whatever format the URL served; a
               // failed load leaves the slot as it was.
               CurrentPngBytes[tabIndex] = texture.EncodeToPNG();
          }
          else
          {
               Debug.Log("Can't load an image!");
          }
     }

     /// <summary>
     /// Single-image mode always uses slot 0. Otherwise the first of the five tab toggles that is
     /// on wins, and 0 is the fallback when none is on.
     /// </summary>
     int FindTabIndex() {
          if (CurrentPngBytes.Count > 1) {
               for (var index = 0; index < 5; index++)
               {
                    if (_tabToggles[index].IsOn)
                    {
                         return index;
                    }
               }
          }
          return 0;
     }

     public void OnLoadNewImage()
     {
          // Filters and the quick link are set again before each dialog, limiting the picker to
          // jpg, jpeg and png files.
          FileBrowser.SetFilters(false,  new FileBrowser.Filter("Images", ".jpg", ".png", ".jpeg" ) );
          FileBrowser.SetExcludedExtensions( ".lnk", ".tmp", ".zip", ".rar", ".exe", ".wav" );

          FileBrowser.AddQuickLink("Users", "C:\\Users", null);
          FileBrowser.SetDefaultFilter("Images" );

          StartCoroutine(ShowLoadDialogCoroutine() );
     }

     /// <summary>
     /// Single-file load dialog. On success only the first selected path is read. The raw file
     /// bytes, not re-encoded, go to the active tab's slot; a single image also becomes the thumbnail.
     /// </summary>
     IEnumerator ShowLoadDialogCoroutine()
     {
          yield return FileBrowser.WaitForLoadDialog(false, true, null, "Load File", "Load");

          Debug.Log(FileBrowser.Success);
          for (int i = 0; i < FileBrowser.Result.Length; i++)
               Debug.Log(FileBrowser.Result[i]);

          if(FileBrowser.Success)
          {
               var data = FileBrowserHelpers.ReadBytesFromFile( FileBrowser.Result[0] );
               CurrentPngBytes[FindTabIndex()] = data;
               ShowForTab(FindTabIndex());
               // Only the single-image popup writes a thumbnail; in tabbed mode the bytes stay in
               // the list for the caller.
               if (CurrentPngBytes.Count == 1) SaveThumbnail(data);
          }
     }


     /// <summary>
     /// Swaps the character's thumbnail: every child tagged thumbnail and image is removed, then
     /// one new asset built from the bytes under the current user's ID is added.
     /// </summary>
     private void SaveThumbnail(byte[] image)
     {
          Character charData = DataModel.Character.RawCharacter;
          foreach (NonLicensedBinaryAsset child in charData.GetChildren<NonLicensedBinaryAsset>(AssetTag.THUMBNAIL, AssetTag.IMAGE)){
               charData.RemoveChild(child);
          }

          RenderTexture.active = null;
          NonLicensedBinaryAsset thumbAsset = NonLicensedBinaryAsset.CreateFrom(image, DataManager.UserID, AssetTag.IMAGE, AssetTag.THUMBNAIL);

          charData.AddChild(thumbAsset);
     }
}
