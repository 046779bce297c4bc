/*
 * Adapts a DataManager to IDataModel. The constructor builds the race, equipment and category
 * caches once, and the list getters hand out copies so callers cannot change them. The current
 * character is wrapped in a CharacterDM by CreateNewCharacter or LoadCharacter. When the adapter
 * is built in the "Sheet" scene, LoadCharacter is queued through App.InvokeFromQueue instead of
 * running in the constructor. SaveCharacter finds the shared model through the Locator rather than
 * using an instance.
 */
using _scripts.data_source.data_models;
using com.torbelio.Traveller;
using com.torbelio.Traveller.DataModel;
using com.torbelio.Traveller.DataModel.Equipment;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Timers;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class DataManagerAdapter : IDataModel {

    private List<RaceDM> races;
    private List<EquipmentDM> equipment;
    private List<string> equipmentCategories;
    private List<string> skillCategories;

    public CharacterDM Character { get; private set; }
    public DataManager DataManager { get; private set; }

    public static void SaveCharacter()
    {
        var dataModel = Locator.L.Request<ReqSharedDataModel, IDataModel>(new ReqSharedDataModel());
        dataModel.Character.Save();
    }

    public DataManagerAdapter(DataManager dataManager)
    {
        Debug.Log("Creating new DM adapter!");
        this.DataManager = dataManager;
        ParseSkillCategories();
        ParseRaces();
        ParseEquipment();
        // The load runs later from the app queue and only when the loaded level is "Sheet"; other
        // scenes start with no Character.
        App.InvokeFromQueue(() =>
        {
            if(Application.loadedLevelName == "Sheet")
                LoadCharacter(0);
        });
    }

    public List<AmmoDM> PrepareAmmunitionModels(List<WeaponDM> forWeapons)
    {
        List<AmmoDM> ammoList = new List<AmmoDM>();
        foreach (WeaponDM weapon in forWeapons)
        {
            ammoList.AddRange(weapon.AmmoAllowed());
        }
        return ammoList;
    }

    /// <summary>
    /// DataManager.OnClosing runs on a separate thread, and Join blocks the caller until it
    /// finishes. Only after that is the optional callback run.
    /// </summary>
    public async void OnClosing(Action onFinished)
    {
        Thread stopper = new Thread(() => { DataManager.OnClosing(); });
        stopper.Start();
        stopper.Join();

        if (onFinished != null)
            onFinished.Invoke();
    }

    public void OnClosing()
    {
        OnClosing(null);
    }

    public void  CreateNewCharacter()
    {
        Character tcgCharacter = com.torbelio.Traveller.DataModel.Character.BlankCharacter;
        Character = new CharacterDM(tcgCharacter, DataManager);
    }

    public void  LoadCharacter(int index)
    {
        // With no stored characters, a generated one is saved first and the index is forced to 0
        // to read it.
        if (DataManager.Characters.Count == 0)
        {
            CreateFakeCharacter();
            index = 0;
        }
            
        Character character = DataManager.Characters[index];
        Character = new CharacterDM(character, DataManager);
    }
    
    public void DeleteCharacter(int index)
    {
        DataManager.Delete(DataManager.Characters[index], true);
    }

    public void CreateFakeCharacter()
    {
        List<Character> characters = new List<Character>(DataManager.GetAsset<Character>());

        // Generates only when no Character assets exist; the same random algorithm object fills
        // both generator arguments.
        if(characters == null || characters.Count == 0)
        {
            RandomCharacterCreationAlgorithm characterAlgorithm = new RandomCharacterCreationAlgorithm();

            Character generatedCharacter = TravellerCharacterGenerator.produceCharacter(characterAlgorithm, characterAlgorithm);
            DataManager.Save(generatedCharacter);
        }
    }

    private void ParseRaces()
    {
        races = new List<RaceDM>();
        foreach (Race race in DataManager.Races)
            races.Add(new RaceDM(race));
    }

    private void ParseSkillCategories()
    {
        HashSet<string> set = new HashSet<string>();
        // Failures are logged and not rethrown, so whatever categories were gathered before the
        // error are still used. Skills with missing categories are logged and skipped, and the
        // HashSet drops duplicates before sorting.
        try
        {
            foreach (ISkill skill in DataManager.Skills)
            {
                if (skill.Categories == null || skill.Categories.Count() == 0)
                {
                    Log.Error("Skill: " + skill.Name + " ID: " + skill.Id + " has empty or null Categories");
                    continue;
                }

                foreach (string category in skill.Categories)
                {
                    try
                    {
                        set.Add(category);
                    }catch(Exception e)
                    {
                        Log.Error(e.Message);
                    }
                }
            }
        }catch(Exception e)
        {
            Log.Error(e.Message);
        }
        

        skillCategories = new List<string>(set);
        skillCategories.Sort();
    }

    /// <summary>
    /// Removes every skill listed as a specialization of any skill. For example, with A
    /// specializing into B and C, the list [A, B, C, D] becomes [A, D]. Remove drops one occurrence
    /// per listed specialization.
    /// </summary>
    public static List<ISkill> FindParentSkills(List<ISkill> allSkills)
    {
        List<ISkill> specializations = new List<ISkill>();

        foreach(ISkill skill in allSkills)
            foreach(ISkill specialization in skill.SpecializationSkills)
                specializations.Add(specialization);
        
        List<ISkill> parents = new List<ISkill>(allSkills);
        foreach(ISkill child in specializations)
            parents.Remove(child);

        return parents;
    }

    private void ParseEquipment()
    {
        // Each raw item is wrapped through EquipmentDM.Create, and the union of all their
        // categories is sorted into the category cache.
        equipment = new List<EquipmentDM>();
        HashSet<string> categoriesHash = new HashSet<string>();
        foreach (IEquipment equip in DataManager.Equipment)
        {
            EquipmentDM model = EquipmentDM.Create(equip);
            equipment.Add(model);
            foreach (string category in model.Categories)
                categoriesHash.Add(category);
        }

        equipmentCategories = new List<string>(categoriesHash);
        equipmentCategories.Sort();
    }

    public List<RaceDM> Races()
    {
        return new List<RaceDM>(races);
    }
    public List<EquipmentDM> Equipment()
    {
        return new List<EquipmentDM>(equipment);
    }
    public List<string> EquipmentCategories()
    {
        return new List<string>(equipmentCategories);
    }
    public List<string> SkillCategories()
    {
        return new List<string>(skillCategories);
    }
    public List<World> WorldsForSector(string sectorName)
    {
        // Uses the first sector whose name matches exactly and expects one to exist.
        return DataManager.GetAsset<Sector>(obj => obj.Name == sectorName).FirstOrDefault().Worlds.ToList();
    }
}
