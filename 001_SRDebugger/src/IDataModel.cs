/*
 * Declares the data-model contract: a data manager, the current character, creating, loading and
 * deleting characters by index, lookup lists for races, equipment, categories, sector worlds and
 * weapon ammunition, and two closing hooks.
 */
using com.torbelio.Traveller.DataModel;
using com.torbelio.Traveller;
using System.Collections.Generic;
using _scripts.data_source.data_models;

public interface IDataModel
{
    DataManager DataManager { get; }
    CharacterDM Character { get; }
   
    void CreateNewCharacter();
    void LoadCharacter(int index);
    void DeleteCharacter(int index);
    List<RaceDM> Races();
    List<EquipmentDM> Equipment();
    List<string> EquipmentCategories();
    List<string> SkillCategories();
    List<World> WorldsForSector(string sectorName);
    List<AmmoDM> PrepareAmmunitionModels(List<WeaponDM> forWeapons);

    void OnClosing();

    void OnClosing(System.Action onFinished);
}
