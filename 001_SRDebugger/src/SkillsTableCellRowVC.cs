/*
 * Draws one skill row in the skills table. On first use it looks up its Toggle and background, and
 * it redraws whenever the toggle changes. It colours psi skills violet and others light blue, and
 * inverts the colours when the row is selected. Categories are written as bracketed upper case,
 * and non-root skills are shifted right when indentation is on.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using com.torbelio.DCS.UI;
using com.torbelio.Traveller.DataModel;
using UnityEngine.Events;

[RequireComponent(typeof(Toggle))]
public class SkillsTableCellRowVC : SegmentedTableCellSubcellWithTextColumnsVC
{
    public SkillDM Skill { get; set; }

    private Toggle toggle;
    private static Vector3 ROW_LEVEL_NORMAL_POS
    {
        // The cut-in positions sit 20 units further right than the normal positions (50 against
        // 30).
        get { return new Vector3(30, 0, 0); }
    }

    private static Vector3 ROW_LEVEL_CUT_IN_POS
    {
        get { return new Vector3(50, 0, 0); }
    }

    private static Vector3 ROW_TITLE_NORMAL_POS
    {
        get { return new Vector3(30, 0, 0); }
    }

    private static Vector3 ROW_TITLE_CUT_IN_POS
    {
        get { return new Vector3(50, 0, 0); }
    }

    /// <summary>
    /// Remembered between calls: the toggle listener calls UpdateView() with null, which keeps the
    /// indentation last set by the listing.
    /// </summary>
    private bool isToBeIndentent = true;

    private Image background;


    public void UpdateView(bool? isIndentationOn = null)
    {
        // Lazy set-up on the first call; the listener re-renders the row each time its selection
        // changes.
        if (this.toggle == null)
        {
            this.toggle = this.GetComponent<Toggle>();
            this.toggle.onValueChanged.AddListener((bool b) =>
            {
                UpdateView();
            });
            this.background = this.GetComponentInChildren<Image>();
        }

        // Logs which part is missing and skips drawing; a row with no Skill ends here.
        if (this.toggle == null || Skill == null || this.background == null)
        {
            Log.Error("wrong cell setting toggle?={0}, skill?={1}, background?={2}", new object[] { this.toggle == null, Skill == null, this.background == null });
            return;
        }

        // Colors
        bool isPsiSkill = (this.Skill.type == SkillType.POWER || this.Skill.type == SkillType.TALENT);
        bool isCategory = this.Skill.children != null && this.Skill.children.Count > 0;
        bool isRootSkill = this.Skill.parent == null;

        UIColor unselectedColor = isPsiSkill ? UIColor.VIOLET : UIColor.BLUE_LIGHT;
        // A selected row shows navy text on a light-blue background; an unselected row shows
        // coloured text on white.
        UIColor selectedColor = (this.toggle.isOn ? UIColor.NAVY : unselectedColor);

        foreach (Text text in this.Columns)
        {
            text.color = UIColorValues.Color(selectedColor);
        }

        this.background.color = UIColorValues.Color((this.toggle.isOn ? UIColor.BLUE_LIGHT : UIColor.WHITE));

        // Texts
        string nameText = isCategory ? Skill.title.ToUpper() : Skill.title;
        // A category named "Piloting" is shown as "[PILOTING]".
        if (isCategory)
            nameText = ("[" + nameText + "]");
        Columns[0].text = nameText;

        // A category SKILL shows only learned (+) or not (-) instead of a level.
        if (isCategory && Skill.type == SkillType.SKILL)
        {
            Columns[1].text = (Skill.IsLearned ? "+" : "-");
        }
        else
        {
            Columns[1].text = Skill.LevelText;
        }

        // Indent customizing
        if (isIndentationOn != null)
        {
            isToBeIndentent = (bool)isIndentationOn;
        }

        // Root skills are never indented.
        if (isToBeIndentent && !isRootSkill)
        {
            Columns[0].rectTransform.localPosition = ROW_TITLE_CUT_IN_POS;
            Columns[1].rectTransform.localPosition = ROW_LEVEL_CUT_IN_POS;
        }
        else
        {
            // Reset indent.
            Columns[0].rectTransform.localPosition = ROW_TITLE_NORMAL_POS;
            Columns[1].rectTransform.localPosition = ROW_LEVEL_NORMAL_POS;
        }
    }
}
