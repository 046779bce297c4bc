/*
 * Shows one sheet type as a selectable thumbnail, loads its thumbnail and preview images from the
 * engine assembly's embedded PNGs, and forwards clicks to the selection screen. The visibility of
 * unavailableText doubles as the locked flag that the screen and the info panel read.
 */
using System.IO;
using System.Reflection;
using System.Linq;
using TCG_CS_Engine.com.torbelio.Traveller;
using UnityEngine;
using UnityEngine.UI;
using com.torbelio.Traveller.DataModel;

public class CharacterSheetTypeOption : MonoBehaviour
{
	public CharacterSheetSelectionScreen controller;
	public string sheetName;
	public string sheetDescription;
	public string sheetPath;
	public Button button;
	public Outline outline;
	public Image thumbnail;
	public Text unavailableText;
	public string productUrl;
	[HideInInspector]
	public Sprite preview;

	#region "public methods"

	public void Initialize(string sheetName, string sheetDescription, string sheetPath, CharacterSheetSelectionScreen screenController,
		bool available)
	{
		controller = screenController;
		this.sheetName = sheetName;
		this.sheetDescription = sheetDescription;
		this.sheetPath = sheetPath;
		// The screen always passes false here and calls SetUsable later for unlocked sheets.
		unavailableText.gameObject.SetActive(!available);

		try
		{
			// A missing thumbnail or preview resource is silently ignored, which leaves that image
			// unset.
			thumbnail.sprite = LoadNewSpriteFromResources(sheetPath + ".thumbnail.png");
		}
		catch
		{
		}

		try
		{
			preview = LoadNewSpriteFromResources(sheetPath + ".preview.png");
		}
		catch
		{
		}
	}

	public void OnClick()
	{
		controller.SelectSheetType(this);
	}

	public void ShowAsSelected(bool value = true)
	{
		outline.enabled = value;
	}


	public Sprite LoadNewSpriteFromResources(string resourcePath, float PixelsPerUnit = 100.0f)
	{
		using Stream stream = Assembly.Load(Assembly.GetExecutingAssembly().GetReferencedAssemblies()
			.First(n => n.Name == "TCG_CS_Engine")).GetManifestResourceStream(resourcePath);
		Texture2D spriteTexture = LoadTexture(stream);

		// The pivot is at the bottom-left corner, at 100 pixels per unit unless told otherwise.
		return Sprite.Create(spriteTexture, new Rect(0, 0, spriteTexture.width, spriteTexture.height), new Vector2(0, 0), PixelsPerUnit);
	}

	public Texture2D LoadTexture(Stream pngStream)
	{
		// The 4x4 size is a placeholder; LoadImage resizes the texture to the decoded PNG.
		var texture2D = new Texture2D(4, 4); // Create a texture instance
		
		var bytes = new byte[pngStream.Length];
		pngStream.Read(bytes, 0, (int)pngStream.Length);
		texture2D.LoadImage(bytes);
		return texture2D;
	}

	public void SetUsable()
	{
		unavailableText.gameObject.SetActive(false);
	}

	#endregion
}
