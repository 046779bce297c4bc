/*
 * Builds a list of row objects under a container from ListFormat entries, keeps one selected row
 * by index, and recolours rows and raises events when a row or one of its sub-buttons is clicked.
 * Each LoadData call instantiates a prefab, gives the row its position and text, and subscribes
 * ListClicked and ListClickedSubButton to the row's callbacks. A click updates index, Select
 * repaints every stored row, and the matching UnityEvent reports the new index. ClearData destroys
 * the active rows and resets data and index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class FFD_ListControl : MonoBehaviour
{
    [SerializeField] public ItemClickEvent onSelectionChanged = new ItemClickEvent();
    [SerializeField] public SubButtonClickEvent onSubButtonClicked = new SubButtonClickEvent();

    public GameObject listPrefab = null;
    public Transform listContainer = null;
    /// <summary>
    /// A value of -1 means no row is selected.
    /// </summary>
    public int index = -1;
    /// <summary>
    /// Holds only non-blank rows, in load order.
    /// </summary>
    public List<ListFormat> data = new List<ListFormat>();
    public Color Selected_Item;
    public Color Selected_Text;
    public Color Unselected_Item;
    public Color Unselected_Text;

    [System.Serializable]
    public class ListFormat
    {
        public bool blank = false;
        public string[] items = null;
        public float[] data = null;
        public GameObject listLink = null;
        public FFD_ListItem listScriptLink = null;
    }

    [System.Serializable]
    public class ItemClickEvent : UnityEvent<int>
    {
    }

    [System.Serializable]
    public class SubButtonClickEvent : UnityEvent<int, string>
    {
    }

    public void ClearData()
    {
        FFD_ListItem[] listItems = listContainer.GetComponentsInChildren<FFD_ListItem>();
        for (int i = 0; i < listItems.Length; i++)
        {
            // Inactive children are left in place; only rows active in the hierarchy are
            // destroyed.
            if (listItems[i].gameObject.activeInHierarchy)
            {
                Destroy(listItems[i].gameObject);
            }
        }

        data = new List<ListFormat>();
        index = -1;
    }

    public void LoadData(ListFormat _data)
    {
        ListFormat dat = new ListFormat();

        dat.items = _data.items;
        dat.listLink = GameObject.Instantiate(listPrefab) as GameObject;
        dat.listScriptLink = dat.listLink.GetComponent<FFD_ListItem>();
        dat.listLink.SetActive(true);
        dat.listLink.transform.SetParent(listContainer);
        dat.listLink.transform.localScale = Vector3.one;
        // The row's index is data.Count before any add, so with three stored rows a new row gets
        // index 3.
        dat.listScriptLink.SetItem(data.Count, _data.items, _data.data);
        dat.listScriptLink.listControl += ListClicked;
        dat.listScriptLink.listControlSubButton += ListClickedSubButton;

        if (!_data.blank)
            data.Add(dat);

        // Blank rows are shown but not stored, and their button is disabled so it cannot call
        // ListClicked.
        dat.listScriptLink.buttonLink.interactable = !_data.blank;

        // Paints every stored row with the unselected colours without changing index.
        Select(-1);
    }

    /// <summary>
    /// Works like the one-argument overload, except it instantiates the given prefab instead of
    /// listPrefab.
    /// </summary>
    public void LoadData(ListFormat _data, GameObject _prefab)
    {
        ListFormat dat = new ListFormat();

        dat.items = _data.items;
        dat.listLink = GameObject.Instantiate(_prefab) as GameObject;
        dat.listScriptLink = dat.listLink.GetComponent<FFD_ListItem>();
        dat.listLink.SetActive(true);
        dat.listLink.transform.SetParent(listContainer);
        dat.listLink.transform.localScale = Vector3.one;
        dat.listScriptLink.SetItem(data.Count, _data.items, _data.data);
        dat.listScriptLink.listControl += ListClicked;
        dat.listScriptLink.listControlSubButton += ListClickedSubButton;

        if (!_data.blank)
            data.Add(dat);

        dat.listScriptLink.buttonLink.interactable = !_data.blank;

        Select(-1);
    }

    /// <summary>
    /// The index parameter is not read; each entry goes through the listPrefab overload in order.
    /// </summary>
    public virtual void LoadData(List<ListFormat> _data, int index = 0)
    {
        for (int i = 0; i < _data.Count; i++)
        {
            LoadData(_data[i]);
        }
    }

    public virtual void ListClicked(int _index)
    {
        // Clicking the selected row again deselects it: if index is 2 and row 2 is clicked, index
        // becomes -1 and onSelectionChanged gets -1.
        if (_index != index)
        {
            index = _index;
        }
        else
        {
            index = -1;
        }
        Select(index);
        onSelectionChanged.Invoke(index);

        Debug.Log("Responding Selection");
    }
    public void ListClickedSubButton(int _index, string _buttonName)
    {
        // A sub-button click selects its row and does not toggle it off.
        index = _index;
        Select(index);
        onSubButtonClicked.Invoke(index, _buttonName);
    }

    public virtual void Select(int _index)
    {
        for (int i = 0; i < data.Count; i++)
        {
            if (data[i].listScriptLink != null)
            {
                if (i == _index)
                {
                    data[i].listScriptLink.HighLightItem(Selected_Item, Selected_Text);
                }
                else
                {
                    data[i].listScriptLink.HighLightItem(Unselected_Item, Unselected_Text);
                }
            }
        }
    }

    public void UpdateListItem(int _lineIndex, int _rowIndex, string _data)
    {
        // Line indexes at or past data.Count are ignored.
        if (_lineIndex < data.Count)
        {
            data[_lineIndex].listScriptLink.UpdateText(_rowIndex, _data);
        }
    }
}
