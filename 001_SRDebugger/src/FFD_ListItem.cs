using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of an FFD_ListControl: shows the row's texts and values, and reports a click on the row
/// and on its named sub-buttons ("reload", "attack", "Add", "Sub", ...) with the row's index.
/// </summary>
public class FFD_ListItem : MonoBehaviour
{
    public int index = -1;
    public Button buttonLink;
    /// <summary>
    /// The row's labels, one per item string; when none are assigned, the Text children in order.
    /// </summary>
    public List<Text> textLinks = new List<Text>();
    public float[] values;

    public Action<int> listControl;
    public Action<int, string> listControlSubButton;

    private void Awake()
    {
        if (textLinks.Count == 0)
        {
            textLinks.AddRange(GetComponentsInChildren<Text>(true));
        }
        buttonLink.onClick.AddListener(() => listControl?.Invoke(index));
    }

    public void SetItem(int _index, string[] _items, float[] _data)
    {
        index = _index;
        values = _data;
        for (int i = 0; _items != null && i < _items.Length && i < textLinks.Count; i++)
        {
            textLinks[i].text = _items[i];
        }
    }

    /// <summary>
    /// Hooked to each sub-button with that button's name.
    /// </summary>
    public void SubButtonClicked(string _buttonName)
    {
        listControlSubButton?.Invoke(index, _buttonName);
    }

    public void HighLightItem(Color _itemColor, Color _textColor)
    {
        if (buttonLink.image != null)
        {
            buttonLink.image.color = _itemColor;
        }
        foreach (Text t in textLinks)
        {
            t.color = _textColor;
        }
    }

    public void UpdateText(int _rowIndex, string _data)
    {
        if (_rowIndex < textLinks.Count)
        {
            textLinks[_rowIndex].text = _data;
        }
    }
}
