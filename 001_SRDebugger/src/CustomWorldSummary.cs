/*
 * Fills a summary panel from a CustomWorldCreator's input fields. It copies the sector, subsector,
 * name and hex texts, zero-pads the hex, shows the UWP built by MakeUWP and then calls
 * CreateWorld. A null creator puts a dash in every label instead.
 */
using UnityEngine;
using UnityEngine.UI;
using com.torbelio.Traveller.DataModel;

public class CustomWorldSummary : MonoBehaviour
{
    public Text sectorName;
    public Text subsectorName;
    public Text worldName;
    public Text worldHex;
    public Text worldUWP;

    public void UpdateSummaryText(CustomWorldCreator worldCreator)
    {
        if (worldCreator != null)
        {
            sectorName.text = worldCreator.sector.text;
            subsectorName.text = worldCreator.subSector.text;
            worldName.text = worldCreator.worldName.text;
            worldHex.text = worldCreator.hexLocation.text;
            // Overwrites the hex label set just above with the padded form.
            FixHex(worldCreator);
            worldUWP.text = worldCreator.MakeUWP();
            worldCreator.CreateWorld();
        }
        else 
        {
            sectorName.text = "-";
            subsectorName.text = "-";
            worldName.text = "-";
            worldHex.text = "-";
            worldUWP.text = "-";     
        }
    }

    public void FixHex(CustomWorldCreator worldCreator)
    {
        var fixed_text = worldCreator.hexLocation.text;
        // Left-pads with zeros to four characters, so "12" becomes "0012". Text of four or more
        // characters is kept as it is.
        while(fixed_text.Length < 4)
            {
                fixed_text = "0" + fixed_text;
            }
        worldHex.text = fixed_text;
    }

}
