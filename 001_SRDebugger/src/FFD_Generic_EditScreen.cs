/*
 * Edits the name and description of the equipment item held by FFD_Generic_MainScreen. Init stores
 * the current values and shows them in the input fields. Save applies the fields and Cancel puts
 * the stored values back; each then tells CloseEdit whether the edit was kept.
 */
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.Events;



using com.torbelio.Traveller;


using com.torbelio.Traveller.DataModel.Equipment;
using com.torbelio.Traveller.DataModel;
using _scripts.data_source.data_models;

public class FFD_Generic_EditScreen : MonoBehaviour
{
	public FFD_Generic_MainScreen mainScreen;

	public RawImage programImage;
	public InputField TitleLink;
	public InputField DescriptionLink;

	public string originalTitle;
	public string originalDescription;
	
	IEquipment item;
	
	public void Init(EquipmentDM _item)
	{
		item = _item.rawData;
		programImage.texture = _item.Image();
		
		originalTitle = item.Name;
		TitleLink.text = item.Name;
		
		originalDescription = item.Description;
		DescriptionLink.text = item.Description;
	}
	
	public void Cancel()
	{
		Debug.Log("Cancel!");
		item.Name = originalTitle;
		item.Description = originalDescription;
		mainScreen.CloseEdit(false);
	}
	
	public void Save()
	{
		Debug.Log("Save!");
		item.Name = TitleLink.text;
		item.Description = DescriptionLink.text;
		mainScreen.CloseEdit(true);
	}
	
}
