/*
 * Fills the preview sheet from a Character. It sets the attribute, money, skill, contact,
 * equipment, weapon and career fields, each through its own row views. Row lists have a fixed
 * length set in the inspector, so items past the last row are not shown, and rows past the last
 * item are cleared with a null.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using com.torbelio.Traveller.DataModel;
using com.torbelio.Traveller.DataModel.Equipment;

public class CharacterSelectionPreviewSheetVC : MonoBehaviour
{
	[SerializeField] private Text _str;
	[SerializeField] private Text _dex;
	[SerializeField] private Text _end;
	[SerializeField] private Text _int;
	[SerializeField] private Text _edu;
	[SerializeField] private Text _soc;
	[SerializeField] private Text _socTitle;
	[SerializeField] private Text _psi;
	[SerializeField] private Text _pension;
	[SerializeField] private Text _debt;
	[SerializeField] private Text _cash;
	[SerializeField] private Text _shipPayment;
	[SerializeField] private List<CharacterSelectionPreviewSkillRowVC> _skills;
	[SerializeField] private List<CharacterSelectionPreviewContactRowVC> _contacts;
	[SerializeField] private List<CharacterSelectionPreviewEquipmentRowVC> _equipment;
	[SerializeField] private List<CharacterSelectionPreviewWeaponRowVC> _weapons;
	[SerializeField] private List<CharacterSelectionPreviewTermRowVC> _terms;

	public void Setup(Character character)
    {
		_str.text = character.getAttribute("Str").Value.ToString();
		_dex.text = character.getAttribute("Dex").Value.ToString();
		_end.text = character.getAttribute("End").Value.ToString();
		_int.text = character.getAttribute("Int").Value.ToString();
		_edu.text = character.getAttribute("Edu").Value.ToString();

		// The first attribute found among Soc, Ter, Cha and Cst is shown, and its upper-cased name
		// becomes the field title.
		var soc = character.getAttribute("Soc");
		if (soc == null)
			soc = character.getAttribute("Ter");
		if (soc == null)
			soc = character.getAttribute("Cha");
		if (soc == null)
			soc = character.getAttribute("Cst");

		_soc.text = soc.Value.ToString();
		_socTitle.text = soc.Name.ToUpper();

		var psi = character.getAttribute("Psi");
		if (psi != null)
		{
			_psi.text = psi.Value.ToString();
		}
		else
		{
			// A character without a Psi attribute shows "-".
			_psi.text = "-";
		}

		_pension.text = character.Pension.ToString();
		_debt.text = character.Debt.ToString();
		_cash.text = character.Credits.ToString();
		_shipPayment.text = "-";

        for (int i = 0; i < _skills.Count; i++)
        {
        	// Each row shows two skills, numbers 2i and 2i+1; for example, 5 skills over 3 rows
        	// give rows (0,1), (2,3) and (4, empty).
        	var left = (i*2 < character.Skills.Count) ? character.Skills[i*2] : null;
        	var right = (i*2+1 < character.Skills.Count) ? character.Skills[i*2+1] : null;
        	_skills[i].Setup(left, right);
        }

        for (int i = 0; i < _contacts.Count; i++)
        {
        	var contact = (i < character.Contacts.Count) ? character.Contacts[i] : null;
        	_contacts[i].Setup(contact);
        }

        // Weapons are split off here so they appear only in the weapon rows below, one per row.
        var equipment = new List<IEquipment>(character.Equipment).FindAll(eq => !(eq is Weapon));

        for (int i = 0; i < _equipment.Count; i++)
        {
        	var left = (i*2 < equipment.Count) ? equipment[i*2] : null;
        	var right = (i*2+1 < equipment.Count) ? equipment[i*2+1] : null;
        	_equipment[i].Setup(left, right);
        }

        var weapons = new List<IEquipment>(character.Equipment).FindAll(eq => (eq is Weapon));

        for (int i = 0; i < _weapons.Count; i++)
        {
        	var weapon = (i < weapons.Count) ? weapons[i] : null;
        	_weapons[i].Setup(weapon);
        }

        for (int i = 0; i < _terms.Count; i++)
        {
        	var term = (i < character.CareerHistory.Count) ? character.CareerHistory[i] : null;
        	_terms[i].Setup(term);
        }
    }
}
