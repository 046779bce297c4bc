/*
 * Edits an equipment item's name and description through two input fields. Cancel restores the
 * values Init captured and Save writes the field text; both then tell the main screen to close the
 * editor with the outcome flag.
 */
using UnityEngine;
using UnityEngine.UI;

using com.torbelio.Traveller.DataModel;
using com.torbelio.Traveller.DataModel.Equipment;

public class FFD_Battledress_Edit : MonoBehaviour
{
  public FFD_Battledress_MainScreen mainScreen;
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

  /// <summary>
  /// Restoring the captured values undoes any writes made to item since Init.
  /// </summary>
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
