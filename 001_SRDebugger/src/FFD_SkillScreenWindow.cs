/*
 * Lets the user pick one skill from a filtered list and hands it back to ManageSkillWindow. Init
 * fills the header texts, builds the base list of selectable skills once and fills the category
 * dropdown. DisplaySkills then rebuilds both the skills list and the visible rows from that base
 * list, using a category and a name search. Both are filled in the same order, so the list
 * control's index selects the matching entry in skills. Save passes the chosen skill to
 * managerLink.CloseSkills, and Cancel passes null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RPGSuiteCloud;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using com.torbelio.Traveller;
using com.torbelio.Traveller.DataModel;


public class FFD_SkillScreenWindow : MonoBehaviour {
	public ManageSkillWindow managerLink;
	// Attributes
	public Text title;
	public Text maxLevel;
	public Text programDescription;
	public Text skillDescription;
	public RawImage programImage;
	public InputField searchString;
	public Dropdown catagory;
	public FFD_ListControl skillList;

	public List<ISkill> skills;
	public List<string> categoriesList;
	private ISkill  chosenskill;
    [HideInInspector] public IDataModel dataModel;


	private List<ISkill> skillsToDisplay;
	
	public void Init(string _name, string _descript, Texture2D _image, string _maxRating) {
		dataModel = Locator.L.Request<ReqSharedDataModel, IDataModel>(new ReqSharedDataModel());
		// Must run before DisplaySkills, which filters this base list. It reads
		// managerLink.dataManager, so managerLink must be assigned before Init is called.
		skillsToDisplay = PrepSkillList();
		
		title.text = _name;
		maxLevel.text = _maxRating;
		programDescription.text = _descript;
		programImage.texture = _image;
		
		skillDescription.text = "Please select skill from the list to the right...";
		
		skills = skillsToDisplay.Clone();
		
		// Empty category and search strings turn off both filters, so every prepared skill is
		// shown at first.
		DisplaySkills("", "");
		
		searchString.text = "";
		
		categoriesList = dataModel.SkillCategories();

		catagory.options.Clear();
		// Index 0 is the no-filter entry; ChooseCatagory maps its text back to an empty category.
		catagory.options.Add(new Dropdown.OptionData("All Categories"));
		catagory.value = 0;
		catagory.RefreshShownValue();
		
		
		for(int i = 0; i < categoriesList.Count; i++) {
			catagory.options.Add(new Dropdown.OptionData(categoriesList[i]));
		}
		
		Debug.Log("Loaded " + skills.Count+ " skills...");
		
	}
	
	public void DisplaySkills(string _catagory, string _search) {

		skills.Clear();
		skillList.ClearData();
		
		for (int i = 0; i < skillsToDisplay.Count; i++) {
			ISkill _skill = skillsToDisplay[i];
			List<string> _cats = _skill.Categories;
			// The category must appear in the skill's own Categories list. The search is a
			// case-insensitive substring test, so "com" matches "Combat".
			if (_catagory == "" || _cats.Contains(_catagory)) {
				if (_search == "" || _skill.Name.ToLower().IndexOf(_search.ToLower()) != -1)
				{
					skills.Add(_skill);

					var format = new FFD_ListControl.ListFormat();
					format.items = new string[] {_skill.Name};
					skillList.LoadData(format);
				}
			}
		}
	}
	
	public void ChooseCatagory(int _index) {
		string categoryName = catagory.options[_index].text;
		ChooseCatagory(categoryName);
	
	}
	
	public void ChooseCatagory(string _name) {
		if (_name == "All Categories") {
			_name = "";
		}
		DisplaySkills(_name, searchString.text);
	}
	
	public void SearchUpdate(){
		string categoryName = catagory.options[catagory.value].text;
		ChooseCatagory(categoryName);
	}
	
	public void ChooseSkill() {
		int selectedIndex = skillList.index;
		chosenskill = null;
		// An index outside skills, such as -1 when nothing is selected, leaves chosenskill null,
		// and the prompt text comes back.
		if (selectedIndex < skills.Count && selectedIndex >= 0) {
			chosenskill = skills[selectedIndex];
		}
		
		if(chosenskill != null) {
			skillDescription.text = chosenskill.Description;
			
		} else {
			skillDescription.text = "Please select skill from the list to the right...";
		}
	}
	
	public void Cancel() {
		Debug.Log("Cancel!");
		managerLink.CloseSkills(null);
	}
	
	public void Save() {
		Debug.Log("Save!");
		managerLink.CloseSkills(chosenskill);
	}

	private List<ISkill> PrepSkillList(){
	    List<ISkill> skillsList = managerLink.dataManager.Skills.ToList();

	    // Drops every skill that another skill names as its Parent, so only skills without
	    // children remain selectable.
	    foreach (ISkill skill in skillsList.Clone())
	    {
	        if (skill.Parent != null)
	        {
	            skillsList.Remove(skill.Parent);
	        }
	    }
	    
	    // Also drops the single skill asset found under this fixed identifier.
	    skillsList.Remove(managerLink.dataManager.GetAsset<ISkill>(new Guid("63dcfd6f-c101-48b7-b206-64a37e484bf3")));

	    return skillsList.Clone();
	}
	
}
