/*
 * A skill row for a scrolling table that shows the skill's name and level and fades its text with
 * distance from a fixed point in the table. Setup binds the row to a table and subscribes to that
 * table's scroll events. The fade is recomputed on every scroll, and again at the end of the frame
 * after the cell is enabled or its selection changes. A selected cell always gets the selected
 * color at full opacity.
 */
using System.Collections;
using System.Collections.Generic;
using com.torbelio.DCS.UI;
using UnityEngine;
using UnityEngine.UI;

public class SkillDescriptionTableCellVC : TableCellVC
{
    [SerializeField]
    private Text _nameText;
    [SerializeField]
    private Text _levelText;

    private readonly Color kUnselectedColor = new Color(205.0f/255.0f, 226.0f/255.0f, 244.0f/255.0f);
    private readonly Color kSelectedColor = new Color(23.0f/255.0f, 38.0f/255.0f, 62.0f/255.0f);

    private TableVC _table;

    /// <summary>
    /// Removing before adding keeps a reused cell from registering the same handler twice on one
    /// table. The table has to be set here before any alpha update runs, because UpdateTextAlpha
    /// reads it.
    /// </summary>
    public void Setup(TableVC table, SkillDM skill)
    {
        _table = table;
        _table.TableScrollViewPositionChanged.RemoveListener(OnScrollViewPositionChanged);
        _table.TableScrollViewPositionChanged.AddListener(OnScrollViewPositionChanged);
        _nameText.text = skill.title;
        _levelText.text = skill.LevelText;
    }

    #region TableCellVC

    protected override void OnEnable()
    {
        base.OnEnable();
        StartCoroutine(DelayedAlphaUpdate());
    }

    protected override void OnSelectionChanged(bool isSelected)
    {
        base.OnSelectionChanged(isSelected);
        StartCoroutine(DelayedAlphaUpdate());
    }

    /// <summary>
    /// Waits until the end of the frame so layout has placed the cell before its position is
    /// measured.
    /// </summary>
    private IEnumerator DelayedAlphaUpdate()
    {
        yield return new WaitForEndOfFrame();
        UpdateTextAlpha();
    }

    #endregion

    #region Private

    void OnScrollViewPositionChanged(Vector2 scrollViewPosition)
    {
        UpdateTextAlpha();
    }

    /// <summary>
    /// Takes the cell's vertical position in the table's local space, shifted by 125, as an
    /// absolute offset. Within 40 units, or when selected, the text is fully opaque; beyond that,
    /// alpha drops by 1/90 per unit. For example, an offset of 85 gives 1 - 45/90 = 0.5, and
    /// offsets past 130 give a negative alpha.
    /// </summary>
    void UpdateTextAlpha()
    {
        var yPosition = Mathf.Abs(_table.transform.InverseTransformPoint(this.transform.position).y + 125f);
        if(yPosition > 40f && !Toggle.isOn)
        {
            var alpha = 1.0f - ((yPosition-40.0f)/90.0f);

            ChangeTextColor(false, alpha);
        }
        else
        {
            ChangeTextColor(Toggle.isOn, 1f);
        }
    }

    void ChangeTextColor(bool selected, float alpha = 1f)
    {
        if(selected)
        {
            _nameText.color = new Color(kSelectedColor.r, kSelectedColor.g, kSelectedColor.b, alpha);
            _levelText.color = new Color(kSelectedColor.r, kSelectedColor.g, kSelectedColor.b, alpha);
        }
        else
        {
            _nameText.color = new Color(kUnselectedColor.r, kUnselectedColor.g, kUnselectedColor.b, alpha);
            _levelText.color = new Color(kUnselectedColor.r, kUnselectedColor.g, kUnselectedColor.b, alpha);
        }
    }

    #endregion
}
