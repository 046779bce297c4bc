/*
 * Fills an equipment preview with a picture or, failing that, a generic sprite plus the item's
 * name. ShowEquipment first looks for a JPEG child asset on the item itself, then falls back to
 * the shared data model's equipment list matched by name. The data model is fetched from the
 * Locator the first time it is needed and then kept.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Collections.Generic;
using System;
using com.torbelio.Traveller;
using com.torbelio.Traveller.DataModel;
using com.torbelio.Traveller.DataModel.Equipment;

public class EquipmentImage : MonoBehaviour
{
    public Text labelText;
    public Image equipmentImage;
    private IDataModel _dataModel;
    private List<EquipmentDM> allEquipment;
    private IDataModel DataModel
    {
        get
        {
            if (_dataModel == null)
                _dataModel = Locator.L.Request<ReqSharedDataModel, IDataModel>(new ReqSharedDataModel());
            return _dataModel;
        }
    }
    public void ShowEquipment(IEquipment equipment)
    {
        Texture2D texture = GetImage(equipment);
        if (texture==null)
        {
            texture=GetImageFromManager(equipment);
        }
        if (texture != null)
        {
            labelText.enabled = false;
            equipmentImage.GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }
        else
        {
            equipmentImage.GetComponent<Image>().sprite = Resources.Load<Sprite>("GenericCreateSmall");
            labelText.enabled = true;
            labelText.text = equipment.Name;
        }
    }
     /// <summary>
     /// Reloads the equipment list on each call and returns the image of the first entry whose name
     /// equals the item's name, or null when none match.
     /// </summary>
     public Texture2D GetImageFromManager(IEquipment equipment)
    {
        allEquipment = DataModel.Equipment();
        foreach (EquipmentDM equip in allEquipment)
        {
            if(equip.Name == equipment.Name)
            {
                return equip.Image(); //equipment has an image. return the image.
            }
        }
        return null; //equipment has no image. return null;
    }
     public static Texture2D GetImage(IAsset item)
    {
        // pick the first jpeg child
        var asset = item.GetChildren<BinaryAssetBase>(AssetTag.Jpeg, default(AssetTag)).FirstOrDefault();
        // Runs only when the two-argument tag query found nothing, and retries with the single-tag
        // form.
        if (asset == null)
            asset = item.GetChildren<BinaryAssetBase>(AssetTag.Jpeg).FirstOrDefault();
        if (asset == null)
            return null;

        try
        {
            var data = asset.Contents;

            if (data == null)
                throw new Exception("asset.contents is null");

            // The 4x4 size is only a starting point; LoadImage resizes the texture to fit the
            // decoded image.
            var convertTo2DTexture = new Texture2D(4, 4, TextureFormat.ARGB32, false);
            convertTo2DTexture.LoadImage(data);
            return convertTo2DTexture;
        }
        catch (Exception)
        {
            return null;
        }
    }
}
