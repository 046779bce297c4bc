/*
 * Fills the rows of one table section. Each row gets the skill at the same index in the list and
 * then draws itself; column highlighting is left empty.
 */
using com.torbelio.DCS.UI;
using System.Collections.Generic;
using com.torbelio.Traveller.DataModel;

public class SkillsTableCellVC : SegmentedTableCellWithTextColumnsVC
{
    protected override void SetupSubcell<T>(int index, List<T> skills)
    {
        // A non-SkillDM entry is only logged; the as-cast then yields null, and the row's
        // UpdateView logs an error and draws nothing.
        if (!(skills[index] is SkillDM))
        {
            Log.Error("Why SkillsTable cell is generic if it's requiring... ah, because of inheritance...");
        }
        SkillDM skill = skills[index] as SkillDM;

        SkillsTableCellRowVC row = (SkillsTableCellRowVC)_subcells[index];
        row.Skill = skill;
        row.UpdateView();
    }

    /// <summary>
    /// Does nothing, so SetupCell's highlight request has no visible effect on skill rows.
    /// </summary>
    public override void HighlightColumn(int index) {  }
}
