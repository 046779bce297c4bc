/*
 * List cell for one character: a thumbnail or a placeholder logo, the name, an "Age • race" line
 * and the current date. The cell's toggle state picks which frame shows and the text colour, and
 * is reapplied on setup and on every selection change.
 */
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using com.torbelio.Traveller;
using com.torbelio.Traveller.DataModel;
using com.torbelio.DCS.UI;
using TableCellVC = com.torbelio.DCS.UI.TableCellVC;
using DataModelManager = com.torbelio.Traveller.DataManager;

public class CharacterSelectionTableCellVC : TableCellVC
{
	[SerializeField]
    private RawImage _photo;
	
	[SerializeField]
    private Image _logo;

    [SerializeField]
    private Image _frame;
    
    [SerializeField]
    private Image _selectedFrame;

    [SerializeField]
    private Text _name;
    
    [SerializeField]
    private Text _ageRace;

    [SerializeField]
    private Text _date;
	
    public void Setup(Character character)
    {
        // The first child asset tagged as thumbnail image is used, if there is one.
        NonLicensedBinaryAsset picAssetBinaryBase = character.GetChildren<NonLicensedBinaryAsset>(AssetTag.THUMBNAIL, AssetTag.IMAGE).FirstOrDefault();
        if(picAssetBinaryBase!=null && picAssetBinaryBase.Contents.Length >0)
        {
            Debug.Log(picAssetBinaryBase.Contents.Length);

            // The 4x4 size is only a starting size; LoadImage resizes the texture to the decoded
            // image.
            Texture2D tex = new Texture2D(4, 4, TextureFormat.RGBA32, false);
            tex.LoadImage(picAssetBinaryBase.Contents); 
            
            // A decode that leaves no width or height shows the placeholder logo instead of the
            // photo.
            if(tex.width > 0 && tex.height > 0)
            {
                ShowLogo(false);
                // The photo is sized by CalcRawImageSize against a 71 by 94 box.
                _photo.rectTransform.sizeDelta = tex.CalcRawImageSize(new Vector2(71f, 94f));
                _photo.texture = tex;
            }
            else
            {
                ShowLogo(true);
            }
        }
        else 
        {
            // Load placeholder
            ShowLogo(true);
        }
        
        _name.text = character.Name;
        _ageRace.text = "Age " + character.Age.ToString();
        // For example, age 32 and race "Human" give "Age 32 • Human".
        _ageRace.text += " " + "•" + " " + character.Race.Name;
        _date.text = character.CurrentDate.ToString();
		
		UpdateView();
    }

    private void ShowLogo(bool showLogo)
    {
        _photo.gameObject.SetActive(!showLogo);
        _logo.gameObject.SetActive(showLogo);
    }

    protected override void OnSelectionChanged(bool isSelected)
    {
        base.OnSelectionChanged(isSelected);
		UpdateView();
    }
	
	private void UpdateView()
	{
        _frame.gameObject.SetActive(!Toggle.isOn);
        _selectedFrame.gameObject.SetActive(Toggle.isOn);
        // Selected cells show navy text and the selected frame; unselected cells show light blue
        // text and the plain frame.
        Color levelColor = UIColorValues.Color(Toggle.isOn ? UIColor.NAVY : UIColor.BLUE_LIGHT);
        _name.color = levelColor;
        _ageRace.color = levelColor;
        _date.color = levelColor;
	}
}
