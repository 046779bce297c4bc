/*
 * Keeps one of several tab buttons selected by recolouring the chosen button and its text, and
 * tells listeners through onSelectionChanged. The index field holds the current tab for other
 * scripts to read.
 */
using _scripts.data_source.data_models;
using com.torbelio.Traveller.DataModel;
using com.torbelio.Traveller.DataModel.Equipment;
using UnityEngine;
using UnityEngine.UI;

public class FFD_TabControl : MonoBehaviour
{
	public Button[] tabs;
	
	public int index;

	public Color Selected_Tab;
	public Color Selected_Text;
	
	public Color Unselected_Tab;
	public Color Unselected_Text;
	
	void Start()
	{
		index = 0;
		HighLightTabs(index);
	}
	
	public void TabClicked(Button _source) {

        int _index = GetIndex(tabs, _source);
		// GetIndex compares with Equals, so a button that is not in tabs yields -1 and the click
		// is ignored.
		if (_index == -1) {
			Debug.LogError("Tab not found!");
			return;
		}
		
		TabClicked(_index);
	}
	
	public void TabClicked(int _index) {
		index = _index;
		
		HighLightTabs(index);
        onSelectionChanged.Invoke();
	}
	
	/// <summary>
	/// Resets every tab to the unselected colours, then colours one. _index must be a valid
	/// position in tabs.
	/// </summary>
	private void HighLightTabs(int _index) {
        for(int i = 0; i < tabs.Length; i++) {
			tabs[i].image.color = Unselected_Tab;
			tabs[i].GetComponentInChildren<Text>().color = Unselected_Text;
	    }
		
		tabs[_index].image.color = Selected_Tab;
		tabs[_index].GetComponentInChildren<Text>().color = Selected_Text;

    }

    int GetIndex<T>(T[] _data, T _item) {
        for (int i = 0; i < _data.Length; i++) {
            if (_data[i].Equals(_item)) {
                return i;
            }
        }
        return -1;
    }

    [SerializeField] public UnityEngine.Events.UnityEvent onSelectionChanged;
}
