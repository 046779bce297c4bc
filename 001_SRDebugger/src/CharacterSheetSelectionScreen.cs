/*
 * Lists the character sheet types embedded in the engine assembly as clickable options, unlocks
 * the ones that are free or covered by a license token, and saves the character as a PDF in the
 * chosen layout. Initialize builds the options from resources, links each option to a store
 * product by name, and selects the first one. Each later click goes through SelectSheetType, which
 * drives the preview and the info panel. TriggerSaveToPdf picks a headshot on the main thread and
 * runs the PDF build on a worker task. A coroutine then waits on the volatile saveInProgress flag
 * before restoring the UI and showing the result.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using com.torbelio.Traveller.DataModel;
using TCG_CS_Engine;
using TCG_CS_Engine.com.torbelio.Traveller;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Environment = System.Environment;
using Path = System.IO.Path;
using Random = UnityEngine.Random;

public class CharacterSheetSelectionScreen : UnityEngine.MonoBehaviour
{
	#region "members"
	
	private List<CharacterSheetTypeOption> characterSheetTypeOptions;
	private CharacterSheetTypeOption selectedSheetType;
	public CharacterSheetTypeOption characterSheetTypeOptionPrefab;

	[UnityEngine.SerializeField] private UnityEngine.UI.ScrollRect sheetTypeOptionsScrollRect;
	[UnityEngine.SerializeField] private SheetTypeInfoPanel sheetTypeInfoPanel;

	[UnityEngine.SerializeField] private UnityEngine.UI.Image sheetPreview;

	/// <summary>
	/// Both flags are written by the worker task in PerformActualSave and read by the main-thread
	/// coroutine, so they are volatile.
	/// </summary>
	private volatile bool saveInProgress;
	private volatile bool saveSucceeded;
	private UnityEngine.Vector3 startPosition;

	private IDataModel dataModel;
	private AvatarVC _avatar;
	private Assembly _engineAssembly;

	#endregion

	#region Properties

	/// <summary>
	/// Loads the referenced TCG_CS_Engine assembly on first use and caches it; First throws if no
	/// such reference exists.
	/// </summary>
	public Assembly EngineAssembly => _engineAssembly ??
	                                  (_engineAssembly = Assembly.Load(Assembly.GetExecutingAssembly()
		                                  .GetReferencedAssemblies()
		                                  .First(n => n.Name == "TCG_CS_Engine")));

	#endregion
	
	
	#region "startup methods"

	void Awake()
	{
		startPosition = transform.position;
		// Runs before the object is deactivated, so the option list and the default selection
		// exist before the screen is first shown.
		Initialize();
		gameObject.SetActive(false);
	}

	public void Initialize()
	{
		dataModel = Locator.L.Request<ReqSharedDataModel, IDataModel>(new ReqSharedDataModel());
		// Clears any option objects already under the scroll content, so calling Initialize again
		// does not leave duplicates.
		foreach (UnityEngine.Transform t in sheetTypeOptionsScrollRect.content)
		{
			Destroy(t.gameObject);
		}

		List<string> availableSheets = GetAvailableSheetsResourcePaths();
		string[] AllCharSheetResources = EngineAssembly.GetManifestResourceNames().Where(r =>r.Contains(".CharacterSheets.")).ToArray();
		MakeSheetTypeOptions(AllCharSheetResources);

		MarkAvailableSheetsUsable(availableSheets, characterSheetTypeOptions);

		foreach (CharacterSheetTypeOption option in characterSheetTypeOptions)
		{
			option.ShowAsSelected(false);
		}
		// Needs at least one thumbnail resource, because the first option is selected by index.
		characterSheetTypeOptions[0].OnClick();
	}
	#endregion

	//Check the system for any downloaded sheets and mark them available
	

	public void Show(AvatarVC avatarVc, bool value = true)
	{
		if (value)
		{
			_avatar = avatarVc;
			// Showing moves the panel to its parent's origin; hiding puts it back at startPosition
			// and clears the avatar used for the headshot.
			transform.localPosition = new UnityEngine.Vector3(0,0,0); 
		}
		else
		{
			_avatar = null;
			transform.localPosition = startPosition;
		}
		gameObject.SetActive(value);
	}
	
	private void Show(bool value = true)
	{
		Show(null, value);
	}

	private void MarkAvailableSheetsUsable(List<string> availableSheets, List<CharacterSheetTypeOption> sheetTypeOptions)
	{
		//Mark them as Usable
		foreach (CharacterSheetTypeOption option in sheetTypeOptions)
		{
			// A substring match, so a token path that is a prefix of several sheet paths unlocks
			// all of them. For example, "TCG_CS_Engine.resources.CharacterSheets.FreeBasic"
			// unlocks any sheet path that contains it.
			if (availableSheets.Any(resourcePath =>option.sheetPath.Contains(resourcePath)))
			{
				option.SetUsable();
			}
		}
	}

	#region "Resource Reading methods"
	
	private void MakeSheetTypeOptions(string[] charSheetResources)
	{
		Debug.Log("Making sheet type options (UI Elements)");
		characterSheetTypeOptions = new List<CharacterSheetTypeOption>();
		// Each option is 80% of the content width.
		float thumbnailWidth = sheetTypeOptionsScrollRect.content.rect.width*.8f;
		//Holds only the pngs that are thumbnails
		var thumbnails = charSheetResources.Where(r => r.EndsWith("thumbnail.png"));
		foreach (string thumbnailPath in thumbnails)
		{
			CharacterSheetTypeOption option = Instantiate(characterSheetTypeOptionPrefab, sheetTypeOptionsScrollRect.content);
			RectTransform rt = option.GetComponent<RectTransform>();
			rt.sizeDelta = new UnityEngine.Vector2(thumbnailWidth, (rt.rect.y/rt.rect.x) *thumbnailWidth);
			// Strips the last two dot segments: "...CharacterSheets.FreeBasic.thumbnail.png"
			// becomes "...CharacterSheets.FreeBasic", which serves as the root path for the
			// thumbnail, preview and description.
			string thumbnailRootPath = thumbnailPath.Substring(0, thumbnailPath.LastIndexOf('.'));
			thumbnailRootPath = thumbnailRootPath.Substring(0, thumbnailRootPath.LastIndexOf('.'));
			string name = CamelCaseToEnglishTitle(thumbnailRootPath.Substring(thumbnailRootPath.LastIndexOf('.') + 1));
			string description = GetSheetDescription(thumbnailRootPath, charSheetResources);
			// Every option starts locked; MarkAvailableSheetsUsable unlocks options afterwards.
			option.Initialize(name, description, thumbnailRootPath, this, false);
			foreach (var product in StoreScreen.products)
			{
				var match = false;
				// A product matches when every word before "character" in its name appears in the
				// sheet path, ignoring case. Names without "character" give no words, so match
				// stays false. The first matching product supplies the store link.
				foreach (string s in WordsBeforeCharacterInProductName(product))
				{
					match = true;
					if (!option.sheetPath.ToLower().Contains(s.ToLower()))
					{
						match = false;
						break; //word before character is not in the file name(sheetPath) so break.
					}
				}

				if (match)
				{
					option.productUrl = product.permalink;
					break;
				}

			}
			
			characterSheetTypeOptions.Add(option);
		}
	}

	private string GetSheetDescription(string sheetPath, string[] charSheetResources)
	{
		string[] allDescriptionResourcePaths = charSheetResources.Where(r =>r.EndsWith("description.txt")).ToArray();
		string description = "placeholder description";
		string descriptionPath = sheetPath + ".description.txt";
		// Falls back to a description one dot segment up, so sheets in one group can share a
		// single description file; if neither exists, the placeholder text is kept.
		string parentDescriptionPath = sheetPath.Substring(0, sheetPath.LastIndexOf('.')) + ".description.txt";
		if (allDescriptionResourcePaths.Contains(descriptionPath))
		{
			description = new StreamReader(EngineAssembly.GetManifestResourceStream(descriptionPath)).ReadToEnd();
		}
		else if (allDescriptionResourcePaths.Contains(parentDescriptionPath))
		{
			description = new StreamReader(EngineAssembly.GetManifestResourceStream(parentDescriptionPath)).ReadToEnd();
		}

		return description;
	}

	private static List<string> GetAvailableSheetsResourcePaths()
	{
		var availableSheets = new List<string>();
		// The free sheet is always available; the other sheets come from owned license tokens
		// whose contents contain ".CharacterSheets.".
		availableSheets.Add("TCG_CS_Engine.resources.CharacterSheets.FreeBasic");
		var privateSheetTokens = StoreScreen.dm.GetAsset<ProductLicenseToken>().ToList();

		foreach (ProductLicenseToken proof in privateSheetTokens)
		{
			if (proof.Contents != null && proof.Contents.Contains(".CharacterSheets."))
			{
				availableSheets.Add(proof.Contents);
			}
		}
		Debug.Log("Available Sheets:");
		foreach (string s in availableSheets)
		{
			Debug.Log(s);
		}
		return availableSheets;
	}

	#endregion

	#region "UI methods"

	public void SelectSheetType(CharacterSheetTypeOption chosenTypeOption)
	{
		// Clears every outline first, so exactly one option shows as selected.
		foreach (CharacterSheetTypeOption option in characterSheetTypeOptions)
		{
			option.ShowAsSelected(false);
		}

		chosenTypeOption.ShowAsSelected();
		selectedSheetType = chosenTypeOption;
		sheetPreview.sprite = selectedSheetType.preview;
		sheetTypeInfoPanel.Refresh(selectedSheetType);
	}

	public void InfoPanelButtonOnClick()
	{
		// The visible "unavailable" label marks a locked sheet, so the same button opens the store
		// page instead of saving.
		if (selectedSheetType.unavailableText.gameObject.activeSelf)
		{
			Application.OpenURL(selectedSheetType.productUrl);
		}
		else
		{
			TriggerSaveToPdf();
		}
	}

	public void TriggerSaveToPdf()
	{
		Debug.Log($"Building a pdf of type {selectedSheetType.sheetName}");
		// Disables the save button and all options until the coroutine below sees saveInProgress
		// turn false.
		sheetTypeInfoPanel.saveToPDFButton.interactable = false;
		sheetTypeInfoPanel.saveToPDFButtonText.text = "Saving...";
		SetInteractibleAllSheetOptions(false);
		saveInProgress = true;
		string savedFilesFilePath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
		
		if(Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer) {
			// On macOS a Documents subfolder is appended to the folder returned for MyDocuments.
			savedFilesFilePath = Path.Combine(savedFilesFilePath, "Documents");
		}
		savedFilesFilePath = Path.Combine(savedFilesFilePath, "TravellerCharacterSheets");
		string fileLocation = "";

		// Replaces each of < > : " / \ | ? * with an underscore, so "A/B" becomes "A_B".
		string safeName = Regex.Replace(dataModel.Character.Name, "[<>:\"/\\\\|?*]", "_"); //On windows you cannot have these characters in your file name
		
		if (Application.platform == RuntimePlatform.Android)
		{
			// Android writes to persistentDataPath; other platforms write to a
			// TravellerCharacterSheets folder under documents.
			fileLocation = Path.Combine(Application.persistentDataPath, safeName + selectedSheetType.sheetName + " -- " + MakeTimeStamp() + ".pdf");
		}
		else
		{
			fileLocation = Path.Combine(savedFilesFilePath, safeName + selectedSheetType.sheetName + " -- " + MakeTimeStamp() + ".pdf");
		}
		
		byte[] jpgImage = null;
		var unusedTokens = dataModel.Character.RawCharacter.GetChildren<NonLicensedBinaryAsset>(AssetTag.UsableForPdfGeneration).ToList();
		// A stored asset tagged UsableForPdfGeneration takes priority over the live avatar, and
		// the last one is used when there are several.
		if (unusedTokens.Any())
		{
			jpgImage = unusedTokens.Last().Contents;
		}
		else
		{
			try
			{
				var imageAvatar = _avatar.GetImageAvatar();
				var modelAvatar = _avatar.GetModelAvatar();
				if (imageAvatar != null && imageAvatar.gameObject.activeSelf)
				{
					jpgImage = ((Texture2D) imageAvatar.texture).EncodeToJPG();
				}
				else if (modelAvatar != null)
				{
					// ReadPixels copies from the active render texture, so the model's texture is
					// made active for the read and the previous one is restored afterwards.
					RenderTexture currentActiveRT = RenderTexture.active;
					RenderTexture sourceTexture = (RenderTexture) modelAvatar.texture;
					Texture2D tempTexture = new Texture2D(sourceTexture.width, sourceTexture.height);
					RenderTexture.active = sourceTexture;
					tempTexture.ReadPixels(new Rect(0, 0, sourceTexture.width, sourceTexture.height), 0, 0);
					tempTexture.Apply();
					float[] raceScaingFactor = GetRaceScalingFactor(dataModel.Character.Race.Name);
					// Scales per race; for example, a 256-wide human capture becomes
					// (int)(256*2.7) = 691 wide. This path produces PNG bytes, not JPG.
					Texture2D scaled = ScaleTexture(tempTexture,
						(int) (tempTexture.width*raceScaingFactor[0]), (int) (tempTexture.height*raceScaingFactor[1]));
					jpgImage = scaled.EncodeToPNG();
					RenderTexture.active = currentActiveRT;
					Destroy(tempTexture);
					Destroy(scaled);
				}
			}
			catch (Exception e)
			{
				// A failure here, including a null _avatar after Show(false), is only logged; the
				// save still proceeds with no headshot.
				Debug.LogError("Unable to obtain select image for Avatar: " + e.Message);
				Debug.LogError(e.StackTrace);
			}
			
		}
		

		// Runs the PDF generation off the main thread; jpgImage may still be null at this point.
		Task.Factory.StartNew(() => PerformActualSave(fileLocation, jpgImage));

		StartCoroutine(GenericCoroutines.DoAfterCondition(() =>
		{
			sheetTypeInfoPanel.saveToPDFButton.interactable = true;
			sheetTypeInfoPanel.saveToPDFButtonText.text = "Save to PDF";
			SetInteractibleAllSheetOptions(true);
			sheetTypeInfoPanel.DisplayPdfSaveResults(saveSucceeded);
			if (saveSucceeded)
			{
				try
				{
					// After a successful save, the finally block opens the containing folder even
					// when opening the file throws.
					Application.OpenURL(fileLocation);
				}
				catch (Exception e) 
				{
					Console.WriteLine(e);
				}
				finally
				{
					Application.OpenURL(savedFilesFilePath);
				}
			}
		}, () => saveInProgress == false));
	}
	
	public void ExportCharacterTo(string path) {
	}

	
	/// <summary>
	/// method to scale texture
	/// </summary>
	private Texture2D ScaleTexture(Texture2D source,int targetWidth,int targetHeight) {
		Texture2D result=new Texture2D(targetWidth,targetHeight,source.format,true);
		Color[] rpixels=result.GetPixels(0);
		// Simplifies to 1/targetWidth, so column x samples source u = x/targetWidth. For example,
		// with targetWidth 4, px 5 maps to x=1, y=1, giving u=v=0.25 when targetHeight is also 4.
		float incX=((float)1/source.width)*((float)source.width/targetWidth);
		float incY=((float)1/source.height)*((float)source.height/targetHeight);
		for(int px=0; px<rpixels.Length; px++) {
			rpixels[px] = source.GetPixelBilinear(incX*((float)px%targetWidth),
				incY*Mathf.Floor(((float)px/targetWidth))); 
		}
		result.SetPixels(rpixels,0);
		result.Apply();
		return result;
	}

	private static float[] GetRaceScalingFactor(string currentRace)
	{
		float[] result;
		// Race names are compared case-insensitively; unlisted races get 1 by 1, which leaves the
		// capture size unchanged.
		if (currentRace.ToLower() == "hiver")
		{
			result = new float[] {0.8f, 0.8f};
		}
		else if (currentRace.ToLower() == "human")
		{
			result = new float[] {2.7f, 2.3f};
		}
		else if (currentRace.ToLower() == "saurian")
		{
			result = new float[] {2.2f, 2.3f};
		}
		else if (currentRace.ToLower() == "aslan")
		{
			result = new float[] {0.9f, 0.8f};
		}
		else if (currentRace.ToLower() == "chokari" || currentRace.ToLower() == "droyne")
		{
			result = new float[] {1.25f, 1.25f};
		}
		else
		{
			result = new float[] {1, 1};
		}

		return result;
	}
	
	#endregion

	#region "Private methods"
	
	private void PerformActualSave(string fileLocation, byte[] jpgHeadshot)
	{
		// Reset at the start so that a failed build reports failure; the finally block always
		// releases the waiting coroutine.
		saveSucceeded = false;
		try
		{
			PDFUtilities.GenerateCharacterPDF(selectedSheetType.sheetPath, fileLocation, dataModel.Character.RawCharacter, jpgHeadshot);
			saveSucceeded = true;
		}
		catch (Exception e)
		{
			Debug.LogError(e);
			throw;
		}
		finally
		{
			saveInProgress = false;
		}
	}

	private string MakeTimeStamp()
	{
		DateTime t = System.DateTime.Now.ToLocalTime();
		// Colons in the time are replaced because they cannot appear in Windows file names, so
		// "10:15:30" becomes "10.15.30".
		string date = t.ToLongDateString() + " -- " + t.ToLongTimeString().Replace(':', '.');
		Debug.Log(date); 
		return date;
	}
	
	private string CamelCaseToEnglishTitle(string strInCamelCase)
	{
		for (int i = 0; i < strInCamelCase.Length; i++)
		{
			if (Char.IsUpper(strInCamelCase[i]))
			{
				// Inserts a space before each capital and skips past the shifted letter, so
				// "FreeBasic" becomes " Free Basic" with a leading space.
				strInCamelCase = strInCamelCase.Insert(i, " ");
				i++;
			}
		}
		return strInCamelCase;
	}

	/// <summary>
	///  Relies on our convention of "<product customer facing name> character <some additional stuff able to be ignored>
	/// </summary>
	private string[] WordsBeforeCharacterInProductName(WooCommerceNET.WooCommerce.v1.Product product)
	{
		string result = "";
		
		if (product.name.ToLowerInvariant().Contains("character"))
		{
			result = product.name.Substring(0, product.name.ToLowerInvariant().IndexOf("character"));
		}

		if (result == "")
		{
			return new string[0];
		}
		// Splitting keeps the trailing space as an empty word; for example, "Basic Character
		// Sheet" gives ["Basic", ""], and the empty word matches any path.
		return result.Split(' ');
	}

	private void SetInteractibleAllSheetOptions(bool value)
	{
		foreach (CharacterSheetTypeOption option in characterSheetTypeOptions)
		{
			option.button.interactable = value;
		}
	}

	#endregion
}
