/*
 * Fills the tab button with the character's home world name and a summary built from the single
 * characters at UWP indices 8, 6 and 4, or "None" and an empty summary when there is no home
 * world.
 */
using UnityEngine;
using UnityEngine.UI;
using com.torbelio.Traveller.DataModel;

public class WorldProfileButtonVC : TabButtonVC
{
    [SerializeField] Text world;
    [SerializeField] Text summary;

    public override void UpdateView()
    {
        if (DataModel.Character.HomeWorld != null)
        {
            world.text = DataModel.Character.HomeWorld.Name;
            summary.text = "Tech " + DataModel.Character.HomeWorld.UWP[8].ToString();
            summary.text += " • Law " + DataModel.Character.HomeWorld.UWP[6].ToString();
            summary.text += " • Pop " + DataModel.Character.HomeWorld.UWP[4].ToString();
        }
        else
        {
            world.text = "None";
            summary.text = string.Empty;
        }
    }
}
