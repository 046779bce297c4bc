/*
 * Fills a two-column equipment row in the preview sheet with names and weights. A null item on
 * either side leaves that side blank, which covers lists with an odd count.
 */
using UnityEngine;
using UnityEngine.UI;

using com.torbelio.Traveller.DataModel.Equipment;

public class CharacterSelectionPreviewEquipmentRowVC : MonoBehaviour
{
	[SerializeField] private Text _leftName;
	[SerializeField] private Text _leftMass;
	[SerializeField] private Text _rightName;
	[SerializeField] private Text _rightMass;

    public void Setup(IEquipment leftEquipment, IEquipment rightEquipment)
    {
		if (leftEquipment != null)
		{
			_leftName.text = leftEquipment.Name;
			_leftMass.text = leftEquipment.Weight.ToString();
		}
		else
		{
			_leftName.text = string.Empty;
			_leftMass.text = string.Empty;
		}

		if (rightEquipment != null)
		{
			_rightName.text = rightEquipment.Name;
			_rightMass.text = rightEquipment.Weight.ToString();
		}
		else
		{
			_rightName.text = string.Empty;
			_rightMass.text = string.Empty;
		}
    }
}
