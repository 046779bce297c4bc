/*
 * Holds the shared context (equipment item, selected component, owner, data manager and data
 * model) that the weapons screen inherits and fills in its Init.
 */
using _scripts.data_source.data_models;
using com.torbelio.Traveller;
using com.torbelio.Traveller.DataModel;
using com.torbelio.Traveller.DataModel.Equipment;
using UnityEngine;
using UnityEngine.UI;

public class FFD_MainScreen_Core : MonoBehaviour
{
    [HideInInspector] public EquipmentDM item;
    [HideInInspector] public EquipmentDM selectedComponent;
    [HideInInspector] public CharacterDM owner;
    [HideInInspector] public DataManager dataManager;
    [HideInInspector] public IDataModel dataModel;
}
