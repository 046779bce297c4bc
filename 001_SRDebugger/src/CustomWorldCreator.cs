/*
 * Builds a custom World from the values typed into its Text fields, then hands it to a
 * CustomPlanetDisplayVC for display. CreateWorld copies the fields, builds the UWP code through
 * MakeUWP and derives a classification tag from that code, so MakeUWP's layout decides which
 * characters GetClassification reads.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using BestHTTP.Extensions;
using com.torbelio.Traveller.DataModel;

public class CustomWorldCreator : MonoBehaviour
{
    public World CustomWorld;
    public Text worldName;
    public Text sector;
    public Text subSector;
    public Text hexLocation;
    public Text starport;
    public Text size;
    public Text atmosphere;
    public Text hydrographic;
    public Text population;
    public Text government;
    public Text law;
    public Text tech;
    public string InitialUWP; //get this from the start
    public GameObject worldDisplay;

    // Use this for initialization
    void Start()
    {

    }

    public World CreateWorld()
    {

        CustomWorld = new World();
        CustomWorld.Name = worldName.text;
        CustomWorld.SectorName = sector.text;
        CustomWorld.SubsectorName = subSector.text;
        CustomWorld.hexNumber = hexLocation.text.ToInt32();
        CustomWorld.starport = starport.text;
        CustomWorld.size = size.text;
        CustomWorld.techLevel = tech.text.ToInt32();
        CustomWorld.Population = population.text.ToInt32();
        CustomWorld.isCustomWorld = true;

        // The UWP must be set before the classification step, because GetClassification indexes
        // into world.UWP, and a code under four characters throws there.
        CustomWorld.UWP = MakeUWP();
        CustomWorld.addClassification(GetClassification(CustomWorld));

        worldDisplay.GetComponent<CustomPlanetDisplayVC>().UpdateWorldView(CustomWorld);

        return CustomWorld;
    }


    public string MakeUWP()
    {

        // Joins the fields in fixed order with a dash before tech; for example "A", "8", "6", "5",
        // "7", "4", "3" and "9" give "A865743-9".
        return starport.text + size.text + atmosphere.text + hydrographic.text + population.text + government.text + law.text + "-" + tech.text;
    }

    private string GetClassification(World world)
    {
        string newClassification = string.Empty;

        string populationString = world.UWP[3].ToString();
        string goverment = world.UWP[2].ToString();

        // The checks run in order and the first match wins; in "A865743-9", index 3 is '5' and
        // index 2 is '6', so none match and an empty string is returned.
        if ("012".Contains(populationString)) { newClassification = "De"; }
        else if ("01".Contains(goverment)) { newClassification = "IC"; }
        else if ("89A".Contains(populationString)) { newClassification = "wa"; }

        return newClassification;
    }
}
