using com.torbelio.DCS.UI;
using UnityEngine.UI;
using UnityEngine;


/// <summary>
/// Shows a skill's title, level and modifier, or a disabled placeholder when there is no skill.
/// </summary>
public class SkillInfoVC : UpdatableVC {
		
	public Text Name;
	public ColoredItemVC NameColoredItem;
	public ColoredValueTextVC Modifier;
	public ColoredItemVC DecorationColoredItem;


	public void Display(SkillDM skill) {
		if (skill != null) {
			Name.text = skill.title + " " + skill.LevelText;
			if (skill.IsJackOfAllTrades) {
				/* Hommie don't kill me yet, I'm still dying, this is uresolved in the complication 
				 * of the skillsystem during the function RecalculateValues();
				 * a skillmodel doesn't know if the modifier was shifted by the use of jack of all trades 
				 * and the character model deletes the information by setting the modifier of the untrained skill
				 * back to it's actual value
				*/
				Modifier.RawValue = skill.Modifier - 3;
			} else {
				Modifier.RawValue = skill.Modifier;
			}
			NameColoredItem.SetDisabled(false);
			DecorationColoredItem.SetDisabled(false);

		} else {
			Name.text = "No Skill";
			Modifier.RawValue = 0;
			NameColoredItem.SetDisabled(true);
			// Only the empty case disables the modifier's colour; a later skill does not re-enable
			// it here.
			Modifier.ColoredItem.SetDisabled(true);
			DecorationColoredItem.SetDisabled(true);
		}
	}
}
