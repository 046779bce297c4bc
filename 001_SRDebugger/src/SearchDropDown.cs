/*
 * Rebuilds a world search list whenever the search text changes, matching world names by
 * case-insensitive prefix. It clears the selection, hides the drop-down and destroys old option
 * buttons. For each match it then stacks a new button from itemPrefab in content and grows content
 * to fit. Each button's OptionControl gets its world, and clicking it writes _selectedWorld back
 * here and hides the list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using com.torbelio.Traveller.DataModel;

public class SearchDropDown : MonoBehaviour
{
    public GameObject _dropDown;
    public InputField _searchBar;
    public List<World> _sortedWorlds;
    public List<World> _worlds;
    public Button itemPrefab;
    public World _selectedWorld;
    public GameObject content;//Panel
    public GameObject template;//template game-object added in the editor

    void Start()
	{

    }
	
	public void OnSearchBarChange()
	{

        _selectedWorld = null;
        _dropDown.gameObject.SetActive(false);

        foreach (Transform child in content.transform)
        {
            // Keeps any child named like the prefab, so the template entry survives each rebuild.
            if (child.gameObject.name != itemPrefab.name)
            {
                Destroy(child.gameObject);
            }
        }

        // The height is reset to zero here and then grows by 31 for each match added below.
        content.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 0);
        _sortedWorlds = new List<World>();
        foreach (World world in _worlds)
        {
            if (_searchBar.text.Length > 0)
            {
                // The length check stops Substring from throwing when the search is longer than
                // the name. For example "ter" matches "Terra" but not "Te". Contains skips a world
                // listed twice in _worlds.
                if ((_searchBar.text.Length <= world.Name.Length) && (_searchBar.text.ToLower() == world.Name.ToLower().Substring(0, _searchBar.text.Length)) && !_sortedWorlds.Contains(world))
                {
                    _sortedWorlds.Add(world);
                }
            }
            else
            {
                // Empty search text leaves the list empty, so the drop-down stays hidden.
                _dropDown.SetActive(false);
            }
        }

		Vector3 originalLocation = new Vector3(0, 00, 0);


		foreach (World world in _sortedWorlds) {
			Button optionButton = Instantiate(itemPrefab) as Button;
            optionButton.GetComponent<OptionControl>().world = world;
            optionButton.transform.SetParent(content.transform);
            // Each button goes 30 units below the one before it, so the first sits at y = -30 and
            // the second at y = -60.
            optionButton.transform.localPosition = originalLocation + new Vector3(0, -30, 0);
            originalLocation = optionButton.transform.localPosition;

            content.GetComponent<RectTransform>().sizeDelta += new Vector2(0, 31);
            optionButton.gameObject.SetActive(true);
            optionButton.transform.localScale = new Vector3(1, 1, 1);
            // Only reached when there is at least one match, so no match keeps the drop-down
            // hidden.
            _dropDown.gameObject.SetActive(true);
        }
	}
}
