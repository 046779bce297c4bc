/*
 * Lets the user pick which software a specialized computer upgrade is dedicated to. Init fills the
 * header from the upgrade, lists every non-null Software asset from the main screen's data
 * manager, and rebuilds the category dropdown with "All Categories" as option 0. Dropdown and
 * search changes both go through ChooseCatagory(string) into DisplaySoftwares, which rebuilds
 * softwareList and the visible rows in the same order, so a row index picks the matching Software.
 * ChooseSoftware writes the pick into upgrade.SpecializedFor. Save and LoadSoftware hand the
 * upgrade back to the main screen, while Cancel clears the choice and returns the upgrade to the
 * owner's equipment.
 */
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.Events;


using com.torbelio.Traveller;


using com.torbelio.Traveller.DataModel.Equipment;
using com.torbelio.Traveller.DataModel;
using com.torbelio.Traveller.utility;

using System.Linq;

public class FFD_Computer_SpecialScreen : MonoBehaviour
{
    public FFD_MainScreen mainScreen;
	public Text title;
	public Text upgradeDescription;
	public Text softwareDescription;
	public RawImage upgradeImage;
	public InputField searchString;
	public Dropdown catagory;
	
	 public FFD_ListControl softwareListLink;
	
	
	/// <summary>
	/// The upgrade being edited. Init sets it and the other handlers change it in place, so Init
	/// must run before any of them.
	/// </summary>
	public SpecializedComputer upgrade;
	Software chosensoftware;
	
	/// <summary>
	/// Kept parallel to the rows in softwareListLink: entry i is the Software shown in row i, which
	/// ChooseSoftware relies on.
	/// </summary>
	public List<Software> softwareList = new List<Software>();
	public List<string> categoriesList = new List<string>();

	
	
	
	
	
	public void Init(SpecializedComputer _upgrade)
	{
		upgrade = _upgrade;
		title.text = upgrade.Name;
		upgradeDescription.text = upgrade.Description;
		upgradeImage.texture = Image(upgrade);
		
		softwareDescription.text = "Choose Type of Software to Specialize Computer For. Select from the list at the right...";
			
		// Empty strings mean no category filter and no search filter, so every software is listed
		// at first.
		DisplaySoftwares("","");
		searchString.text ="";
		
		categoriesList = mainScreen.dataModel.SkillCategories();
		catagory.options.Clear();
		
		// Option 0 is the catch-all entry; ChooseCatagory turns its text back into an empty
		// filter.
		catagory.options.Add(new Dropdown.OptionData("All Categories"));
		catagory.value = 0;
		catagory.RefreshShownValue();
		for(int i=0; i<categoriesList.Count; i++)
		{
			catagory.options.Add (new Dropdown.OptionData(categoriesList[i]));	
		}
		
		
		
		Debug.Log("Loaded " + softwareList.Count + " software...");
	}

	
	/// <summary>
	/// Rebuilds the list from the full asset set on each call. A Software passes if the category is
	/// empty or is in its Categories, and if the search is empty or its lower-cased name contains
	/// the lower-cased search; for example, "MED" matches "Medical Suite". Each match is added to
	/// softwareList and to the list control in the same step, which keeps the two aligned.
	/// </summary>
	public void DisplaySoftwares(string _catagory, string _search)
	{
		// gets all our software _assets for the search function
        List<Software> _softwares = mainScreen.dataManager.GetAsset<Software>(null, false).Where(e => e != null).ToList();
        softwareList.Clear();
		softwareListLink.ClearData();

		for(int i = 0; i < _softwares.Count; i++)
		{
			Software s = _softwares[i];
			List<string> sCategories = s.Categories;
			if(_catagory =="" || sCategories.Contains(_catagory))
			{
				if(_search =="" || s.Name.ToLower().IndexOf(_search.ToLower()) != -1)
				{
					
				   
				    softwareList.Add (s);
					
					FFD_ListControl.ListFormat format = new FFD_ListControl.ListFormat();
					format.items = new string[]{s.Name};
					softwareListLink.LoadData(format);
				}
			}
			  
		}
		
	}

	/// <summary>
	/// Dropdown callback that maps the selected index to its option text, so both entry points
	/// share the string overload.
	/// </summary>
	public void ChooseCatagory(int _index)
	{
		string catagory_ = catagory.options[_index].text;
		ChooseCatagory(catagory_);
	}

	public void ChooseCatagory(string _name)
	{
		if(_name == "All Categories")
		{
			_name = "";
			
		}
		
		DisplaySoftwares(_name, searchString.text);
	}
	
	/// <summary>
	/// Re-reads the dropdown's current option so that a new search keeps the active category
	/// filter.
	/// </summary>
	public void SearchUpdate()
	{
		string catagory_ = catagory.options[catagory.value].text;
		ChooseCatagory(catagory_);
	}
	
	public void ChooseSoftware()
	{
		int index = softwareListLink.index;
		chosensoftware = null;
		
		// An index outside softwareList, such as -1 when no row is selected, leaves the choice
		// null. That clears SpecializedFor and restores the prompt text.
		if(index < softwareList.Count && index >=0)
		{
			chosensoftware = softwareList[index];
		}
		
		if(chosensoftware != null)
		{
			upgrade.SpecializedFor = chosensoftware;
			softwareDescription.text = chosensoftware.Description;
		}
		else
		{
			upgrade.SpecializedFor = null;
			softwareDescription.text = "Choose Type of Software to Specialize Computer For. Select from the list at the right...";
		}
		

	}
	
	public void LoadSoftware()
	{
		
		// With software chosen, each call prefixes the name again, e.g. "Comp" becomes
		// "(Medic) Comp"; with none, the name stays and the screen still closes.
		if (upgrade.SpecializedFor != null)
			upgrade.Name = "(" + upgrade.SpecializedFor.Name + ") " + upgrade.Name;
		
		mainScreen.CloseSpecial(upgrade);
	}

	/// <summary>
	/// Drops the specialization, puts the upgrade back into the owner's equipment and removes it
	/// from the item's computer, then closes with null.
	/// </summary>
	public void Cancel()
	{
		Debug.Log("Cancel!");
		
		IComputer _computer = mainScreen.item.GetComputer();
		upgrade.SpecializedFor = null;
		mainScreen.owner.RawCharacter.addEquipment(upgrade, false);
		_computer.RemoveOption(upgrade);

		
		mainScreen.CloseSpecial(null);
		
		
	}

	/// <summary>
	/// Matches LoadSoftware apart from the log line: any chosen software is prefixed onto the name
	/// before CloseSpecial gets the upgrade.
	/// </summary>
	public void Save()
	{
		Debug.Log("Save!");
		
		if (upgrade.SpecializedFor != null)
			upgrade.Name = "(" + upgrade.SpecializedFor.Name + ") " + upgrade.Name;

		
		mainScreen.CloseSpecial(upgrade);

	}
	
	/// <summary>
	/// Decodes the first child binary asset tagged IMAGE. With no such asset it returns the black
	/// texture. A null byte array, a failed LoadImage or any exception yields null.
	/// </summary>
	public Texture2D Image(IEquipmentOption _software)
    {
        //display asset
		
        var asset = AssetExtensions.GetChildren<LicensedBinaryAsset>(_software, AssetTag.IMAGE, default(AssetTag)).FirstOrDefault();
        
        if (asset == null)
        {
			Debug.Log("No Image Found!");
		
			return Texture2D.blackTexture;
        }
        else
        {
            // attempt to load contents as image
            try
            {
                var bytes = asset.Contents;
                if (bytes == null)
                    throw new System.Exception("asset.contents is null");

                //HACK: These x/y dimensions don't matter because the call to Texture2d.LoadImage affects the values
                var image = new Texture2D(4, 4, TextureFormat.ARGB32, false);
                return ImageConversion.LoadImage(image, bytes) ? image : null;
            }
            catch (System.Exception)
            {
                Log.Error("couldn't read image for software: [" + _software.Name + "]");
            }
        }
		
		return null;
        
    }
}
