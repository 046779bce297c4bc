/*
 * Tab button that shows the character's current Imperial date as its summary text.
 */
using UnityEngine;
using UnityEngine.UI;

public class LogButtonVC : TabButtonVC
{
	[SerializeField] Text summary;

	public void UpdateDay()
	{
		UpdateView();
	}

	public override void UpdateView()
	{
		base.UpdateView();
		// Zero padding makes day 7 of year 1105 read "007–1105".
		string day = DataModel.Character.CurrentDate.ImperialDay.ToString("D3");
		string year = DataModel.Character.CurrentDate.ImperialYear.ToString("D4");
		summary.text = day + "–" + year;
	}
}
