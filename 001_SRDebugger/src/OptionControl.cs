/*
 * One option in the world search drop-down. It shows its world's name, and a click hands that
 * world to the search bar as the selection.
 */
using UnityEngine; 
using UnityEngine.UI; 
using com.torbelio.Traveller.DataModel; 

public class OptionControl : MonoBehaviour
{
	public World world;
    public SearchDropDown searchBar;


	void Start()
	{
        if (world != null)
            GetComponentInChildren<Text>().text = world.Name;

    }

    public void OnCLick()
    {
        searchBar._selectedWorld = world;
        // Hides the object three levels up the hierarchy, closing the list after a choice.
        gameObject.transform.parent.parent.parent.gameObject.SetActive(false);
    }

	void Update()
	{

	}
}
