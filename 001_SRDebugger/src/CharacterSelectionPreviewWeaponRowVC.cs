/*
 * Fills a weapon row in the preview sheet; only the name field is written, and a null weapon
 * clears it.
 */
using UnityEngine;
using UnityEngine.UI;

using com.torbelio.Traveller.DataModel.Equipment;

public class CharacterSelectionPreviewWeaponRowVC : MonoBehaviour
{
	[SerializeField] private Text _name;
	[SerializeField] private Text _techLevel;
	[SerializeField] private Text _mass;
	[SerializeField] private Text _damage;
	[SerializeField] private Text _auto;
	[SerializeField] private Text _melee;
	[SerializeField] private Text _shortRange;
	[SerializeField] private Text _mediumRange;
	[SerializeField] private Text _longRange;
	[SerializeField] private Text _extremeRange;

    public void Setup(IEquipment weapon)
    {
    	if (weapon != null)
    	{
    		_name.text = weapon.Name;
    	}
    	else
    	{
    		_name.text = string.Empty;   	
    	}
    }
}
