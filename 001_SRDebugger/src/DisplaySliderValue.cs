/*
 * Shows a slider's position as a single UWP-style character and, on start, can preset the slider
 * from an initial UWP string held by a CustomWorldCreator. The parent's sibling index picks which
 * character of that string belongs to this slider, so the order of the parent objects matters.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class DisplaySliderValue : MonoBehaviour
{
    public Slider mySlider;
    public Text display;
    /// <summary>
    /// The index is the digit's value: 0-9 map to themselves, 10 maps to 'A' and 23 to 'N', so
    /// rounded slider values must stay within 0-23.
    /// </summary>
    private string converter = "0123456789ABCDEFGHIJKLMN";
    int myIntValue;
    List<int> hexList;
    private com.torbelio.Traveller.DataManager _dataManager;
    public GameObject initUWPprovider;
    private WorldSelectionPanelVC _worldSelectionPanelVc;
    public string UWP;

    public WorldSelectionPanelVC WorldSelectionPanelVc
    {
        get
        {
            if (_worldSelectionPanelVc)
                return _worldSelectionPanelVc;

            _worldSelectionPanelVc = GetComponentInParent<WorldSelectionPanelVC>();
            return _worldSelectionPanelVc;
        }
    }

    // Use this for initialization
    void Start()
    {
        UWP = initUWPprovider.GetComponent<CustomWorldCreator>().InitialUWP;
        // An en dash or an empty string means there is no initial code, and the slider keeps its
        // value.
        if (UWP != "–" && UWP != string.Empty)
        {
            ConvertToNum(UWP);
            mySlider.value = hexList[(transform.parent.GetSiblingIndex())];
        }
    }

    public void UpdateValue()
    {
        myIntValue = Mathf.RoundToInt(mySlider.value);

        display.text = converter[myIntValue].ToString();
    }

    public void UpdateStarportValue()
    {
        myIntValue = Mathf.RoundToInt(mySlider.value);
        // On the starport slider, 15 shows "X" instead of the converter's "F".
        if (myIntValue == 15)
        {
            display.text = "X";
        }
        else
        {
            display.text = converter[myIntValue].ToString();
        }
    }

    List<int> ConvertToNum(string uwp)
    {
        hexList = new List<int>();
        foreach (char c in uwp)
        {
            // GetNumericValue returns -1 for letters, so digits subtract 48 ('7' becomes 7) and
            // letters subtract 55 ('B', code 66, becomes 11).
            if (Char.GetNumericValue(c) >= 0)
            {
                hexList.Add(Convert.ToInt16(UWP[(transform.parent.GetSiblingIndex())]) - 48);
            }
            else
            {
                hexList.Add(Convert.ToInt16(UWP[(transform.parent.GetSiblingIndex())]) - 55);
            }
        }
        return hexList;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
