/*
 * Fills a two-column skill row with names and levels, blanking either side when its skill is null.
 */
using UnityEngine;
using UnityEngine.UI;

using com.torbelio.Traveller.DataModel;

public class CharacterSelectionPreviewSkillRowVC : MonoBehaviour
{
	[SerializeField] private Text _leftName;
	[SerializeField] private Text _leftRank;
	[SerializeField] private Text _rightName;
	[SerializeField] private Text _rightRank;

    public void Setup(ISkill leftSkill, ISkill rightSkill)
    {
		if (leftSkill != null)
		{
			_leftName.text = leftSkill.Name;
			_leftRank.text = leftSkill.Level.ToString();
		}
		else
		{
			_leftName.text = string.Empty;
			_leftRank.text = string.Empty;
		}

		if (rightSkill != null)
		{
			_rightName.text = rightSkill.Name;
			_rightRank.text = rightSkill.Level.ToString();
		}
		else
		{
			_rightName.text = string.Empty;
			_rightRank.text = string.Empty;
		}
    }
}
