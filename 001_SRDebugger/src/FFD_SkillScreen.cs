/*
 * Lets the player pick the skill embedded in a skill program, using a category dropdown and a name
 * search over a filtered skill list. Init builds the base list once. DisplaySkills then refills
 * the visible list control and the skills list together, so a row index in the control matches an
 * index into skills. ChooseSkill writes the selection onto the program. LoadSkill and Save rename
 * the program and hand it back to the main screen, while Cancel returns it to the owner's
 * equipment and closes without loading it.
 */
using System.Linq;
using com.torbelio.Traveller;
using com.torbelio.Traveller.DataModel;
using com.torbelio.Traveller.DataModel.Equipment;
using UnityEngine;
using UnityEngine.UI;
using Extensions = com.torbelio.Traveller.Extensions;

public class FFD_SkillScreen : MonoBehaviour
{
    public FFD_MainScreen mainScreen;
    public Text title;
    public Text maxLevel;
    public Text programDescription;
    public Text skillDescription;
    public RawImage programImage;

    public InputField searchString;
    public Dropdown catagory;
    public FFD_ListControl skillList;

    public IEmbeddedSkill program;
    public Software programOriginal;

    public System.Collections.Generic.List<ISkill> skills;
    public System.Collections.Generic.List<string> categoriesList;

    private ISkill chosenskill;
    private System.Collections.Generic.List<ISkill> skillsToDisplay;


    public void Init(Software _program)
    {
        // This needs mainScreen.dataManager, which the main screen's Init sets.
        skillsToDisplay = PrepSkillList();
        programOriginal = _program;
        // The same object is held twice: as Software for its name and as IEmbeddedSkill for the
        // chosen skill. The cast throws if the program does not implement IEmbeddedSkill.
        program = (IEmbeddedSkill)_program;
        title.text = _program.Name;
        maxLevel.text = _program.MaxRating.ToString();
        programDescription.text = _program.Description;
        programImage.texture = Image(_program);
        skillDescription.text = "Please select skill from the list to the right...";

        skills = skillsToDisplay.Clone();
        DisplaySkills("", "");
        searchString.text = "";
        
        categoriesList = mainScreen.dataModel.SkillCategories();
        // Index 0 is always "All Categories", which ChooseCatagory turns into the empty filter,
        // and the data model's categories follow from index 1.
        catagory.options.Clear();
        catagory.options.Add(new Dropdown.OptionData("All Categories"));
        catagory.value = 0;
        catagory.RefreshShownValue();
        for (int i = 0; i < categoriesList.Count; i++)
        {
            catagory.options.Add(new Dropdown.OptionData(categoriesList[i]));
        }

        Debug.Log("Loaded " + skills.Count + " skills...");
    }

    /// <summary>
    /// An empty _catagory means no category filter, and an empty _search means no name filter. The
    /// name test is a case-insensitive substring match, so "gun" matches "Gun Combat". Each match
    /// is added to skills and to the list control in the same order, which keeps their indexes in
    /// step.
    /// </summary>
    public void DisplaySkills(string _catagory, string _search)
    {
        skills.Clear();
        skillList.ClearData();
        for (var i = 0; i < skillsToDisplay.Count; i++)
        {
            var skill = skillsToDisplay[i];

            System.Collections.Generic.List<string> skillCategories = skill.Categories;
            if (_catagory == "")  //"All Categories"
            {
                if (_search == "" || skill.Name.ToLower().IndexOf(_search.ToLower()) != -1)
                {
                    skills.Add(skill);
                    FFD_ListControl.ListFormat format = new FFD_ListControl.ListFormat();
                    format.items = new string[1] {skill.Name};
                    skillList.LoadData(format);
                }
            }
            else
            {
                if (skillCategories.Contains(_catagory))
                    if (_search == "" || skill.Name.ToLower().IndexOf(_search.ToLower()) != -1)
                    {
                        skills.Add(skill);
                        FFD_ListControl.ListFormat format = new FFD_ListControl.ListFormat();
                        format.items = new string[1] { skill.Name };
                        skillList.LoadData(format);
                    }
            }
        }
    }

    public void ChooseCatagory(int _index)
    {
        string _name = catagory.options[_index].text;
        ChooseCatagory(_name);
    }

    /// <summary>
    /// The "All Categories" label becomes an empty category; any other label has to equal an entry
    /// in a skill's Categories exactly.
    /// </summary>
    public void ChooseCatagory(string _name)
    {
        if (_name == "All Categories")
            _name = "";
        DisplaySkills(_name, searchString.text);
    }

    /// <summary>
    /// Re-applies the current dropdown category together with the new search text.
    /// </summary>
    public void SearchUpdate()
    {
        var _index = catagory.value;
        string _name = catagory.options[_index].text;
        ChooseCatagory(_name);
    }

    /// <summary>
    /// An index outside 0 to skills.Count-1, such as -1 when nothing is selected, clears the
    /// choice. In both branches the embedded skill level is reset to 0.
    /// </summary>
    public void ChooseSkill()
    {
        int chosen = skillList.index;
        chosenskill = null;
        if (chosen < skills.Count && chosen >= 0)
            chosenskill = skills[chosen];

        if (chosenskill != null)
        {
            program.EmbeddedSkillName = chosenskill.Name;
            program.EmbeddedSkillLevel = 0;
            skillDescription.text = chosenskill.Description;
        }
        else
        {
            program.EmbeddedSkillName = "";
            program.EmbeddedSkillLevel = 0;
            skillDescription.text = "Please select skill from the list to the right...";
        }
    }
    
    public void LoadSkill()
    {
        // The "(skill) " prefix goes before the catalogue name, for example "(Gun Combat) Expert".
        programOriginal.Name = "(" + program.EmbeddedSkillName + ") " + programOriginal.OriginalName;
        // Passing the program makes CloseSkills load it back onto the computer.
        mainScreen.CloseSkills(program);
    }

    public void Cancel()
    {
        Debug.Log("Cancel!");
        // The program was unloaded from the computer when this screen opened, so it goes back to
        // the owner's equipment, and passing null keeps CloseSkills from loading it.
        mainScreen.owner.rawCharacter.addEquipment(program as Software);
        mainScreen.CloseSkills(null);
    }

    public void Save()
    {
        Debug.Log("Save!");
        programOriginal.Name = "(" + program.EmbeddedSkillName + ") " + programOriginal.OriginalName;
        mainScreen.CloseSkills(program);
    }

    /// <summary>
    /// Takes the first child asset tagged as a software image. No asset gives a black texture,
    /// while contents that are null or fail to decode give null: null contents throw into the
    /// catch, which logs and falls through.
    /// </summary>
    public Texture2D Image(Software _software)
    {
        LicensedBinaryAsset _asset = _software.GetChildren<LicensedBinaryAsset>(
            AssetTag.IMAGESOFT, default(AssetTag)
        ).FirstOrDefault();

        if (_asset == null)
        {
            Debug.Log("No Image Found!");
            return Texture2D.blackTexture;
        }

        try
        {
            byte[] ifile = _asset.Contents;
            if (ifile == null)
            {
                throw new System.Exception("asset.contents is null");
            }
            else
            {
                // LoadImage replaces this 4x4 size with the decoded image's size.
                Texture2D tmp_t2d = new Texture2D(4, 4, TextureFormat.ARGB32, false);
                return tmp_t2d.LoadImage(ifile) ? tmp_t2d : null;
            }
        }
        catch (System.Exception _e)
        {
            Log.Error($"couldn't read image for software: [{_software.Name}]");
        }

        return null;
    }

    /// <summary>
    /// Removes each skill that is named as the Parent of a listed skill, plus the one asset
    /// GetAsset returns for the fixed identifier. If two specialties name the same parent, that
    /// parent is removed once and both specialties stay. The loop reads the clone while the
    /// removals go to dataModel_skills.
    /// </summary>
    private System.Collections.Generic.List<ISkill> PrepSkillList()
    {
        System.Collections.Generic.List<ISkill> dataModel_skills = mainScreen.dataManager.Skills.ToList();

        var dataModel_skills_clone = dataModel_skills.Clone();

        foreach (var skill in dataModel_skills_clone)
        {
            if (skill.Parent != null)
                dataModel_skills.Remove(skill.Parent);
        }

        dataModel_skills.Remove(mainScreen.dataManager.GetAsset<ISkill>(System.Guid.Parse("63dcfd6f-c101-48b7-b206-64a37e484bf3")));
        return dataModel_skills.Clone();
    }
}
