/*
 * The info panel for the selected sheet type: shows its title and description, labels the action
 * button, and displays the PDF save result.
 */
using UnityEngine;
using UnityEngine.UI;

public class SheetTypeInfoPanel : UnityEngine.MonoBehaviour
{
	public Text title;
	public Text description;
	public Button saveToPDFButton;
	public Text saveToPDFButtonText;
	public Text saveResultText;

	public void DisplayPdfSaveResults(bool success)
	{
		if (success)
		{
			saveResultText.text = "Success!";
			// Light blue text for success, red for failure; the label stays visible until the next
			// Refresh.
			saveResultText.color = new Color(0.8235295f, 0.9058824f, 0.9803922f);
		}
		else
		{
			saveResultText.text = "Failure";
			saveResultText.color = new Color(0.8784314f, 0.1176471f, 0.1176471f);
		}

		saveResultText.gameObject.SetActive(true);
	}

	public void Refresh(CharacterSheetTypeOption selectedSheetType)
	{
		title.text = selectedSheetType.sheetName;
		description.text = selectedSheetType.sheetDescription;
		// Hides any earlier save result and re-enables the button before relabeling it for the new
		// selection.
		saveResultText.gameObject.SetActive(false);
		saveToPDFButton.interactable = true;
		if (selectedSheetType.unavailableText.gameObject.activeSelf)
		{
			// A locked sheet without a store link gets a disabled button, because clicking it
			// would open an empty URL.
			if (string.IsNullOrWhiteSpace(selectedSheetType.productUrl))
			{
				saveToPDFButtonText.text = "Store Page unavailable";
				saveToPDFButton.interactable = false;
			}
			else
			{
				saveToPDFButtonText.text = "View Store Page";
			}
		}
		else
		{
			saveToPDFButtonText.text = "Save to PDF";
		}
	}
}
