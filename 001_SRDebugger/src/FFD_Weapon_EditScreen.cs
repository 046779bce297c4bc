/*
 * Lets an equipment item's name and description be edited: Init shows its image, fills the two
 * input fields and keeps the original texts. Save writes the field text onto the item, Cancel
 * writes the originals back, and each then calls CloseEdit with true or false. Init must run
 * before either, since it sets the item they change.
 */
using UnityEngine;
using UnityEngine.UI;

using com.torbelio.Traveller.DataModel;
using com.torbelio.Traveller.DataModel.Equipment;


public class FFD_Weapon_EditScreen : MonoBehaviour
{
    public FFD_MainScreen_Weapons mainScreen;

    public RawImage programImage;

    public InputField TitleLink;
    public InputField DescriptionLink;
    public string originalTitle;
    public string originalDescription;
    private IEquipment item;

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
