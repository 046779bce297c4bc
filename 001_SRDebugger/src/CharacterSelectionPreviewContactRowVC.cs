/*
 * Shows one contact's name in a preview row, or clears it when no contact is given.
 */
using UnityEngine;
using UnityEngine.UI;

using com.torbelio.Traveller.DataModel;

public class CharacterSelectionPreviewContactRowVC : MonoBehaviour
{
	[SerializeField] private Text _name;

    public void Setup(Contact contact)
    {
		if (contact != null)
		{
	        _name.text = contact.Name;
		}
		else
		{
	        _name.text = string.Empty;
		}
    }
}
