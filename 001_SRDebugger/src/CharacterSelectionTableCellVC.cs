using UnityEngine;
using UnityEngine.UI;
using com.torbelio.DCS.UI;
using com.torbelio.Traveller.DataModel;

/// <summary>
/// Table row showing a character's name; the list controller supplies the reuse and Setup calls.
/// </summary>
public class CharacterSelectionTableCellVC : TableCellVC
{
    [Header("Name")]
    [SerializeField] private Text _name;

    public void Setup(Character character)
    {
        _name.text = character.Name;
    }
}
