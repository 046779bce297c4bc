/*
 * Modal window around a world-selection panel. Setup stores the apply callback and sets up the
 * panel, and Apply passes the panel's current location to that callback and closes the window.
 * NameFromLocation builds display text from the world name and sector, then the padded hex and
 * sector, then the manual name.
 */
using System;
using com.torbelio.Traveller.DataModel;
using UnityEngine;

public class WorldSelectionModalWindow : ModalWindowInstant
{
    [SerializeField] private WorldSelectionPanelVC _panel;
    Action<TravellerLocation> _callbackOnApply;

    public void Setup(Action<TravellerLocation> callbackOnApply, bool isHomeWorld=true)
    {
        _callbackOnApply = callbackOnApply;
        _panel.Setup(isHomeWorld);
    }

    public void OnApplyBtn()
    {
        // Setup must run first so the callback is set.
        _callbackOnApply.Invoke(_panel.CurrentLocation());
        CloseWindow();
    }

    public static string NameFromLocation(TravellerLocation location)
    {
        string name = string.Empty;
        if (location != null)
        {
            if (location.world != null)
            {
                    name = location.world.Name + " (" + location.world.SectorName + ")";
            }
            else if (!string.IsNullOrEmpty(location.Sector))
            {

                    // The hex is padded to four digits, so hex 105 in sector "Spin" shows as "0105
                    // (Spin)".
                    name = string.Format("{0:D4}", location.Hex) + " (" + location.Sector + ")";
            }
            else
            { 
                // Used when there is neither a world nor a sector, and the name is whatever was
                // entered by hand.
                name = location.ManualName;
            }
        }
        else
            name = "None";
        return name;
    }
}
