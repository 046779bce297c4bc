/*
 * Shows what is installed on the computer of the screen's item in one shared list control: running
 * programs with a "current/max" rating on tab 0, and hardware options by name on tab 1.
 * softwareList and hardwareList are filled from the computer's RunningSoftware and Options in row
 * order. Because of that, the list control's row index is used directly as an index into them, and
 * a reload has to happen before the button and uninstall handlers use an index. Rating changes and
 * uninstalls act on the computer, then hand the refresh back to the main screen.
 */
using _scripts.data_source.data_models;
using com.torbelio.Traveller.DataModel.Equipment;
using UnityEngine;
using UnityEngine.UI;

public class FFD_InstalledList : MonoBehaviour
{
    public FFD_ListControl listlink;
    public FFD_TabControl tablink;
    public Text softHard_ButtonText_link; //"Uninstall" - "Uninstall"
    public FFD_MainScreen mainScreen;

    public System.Collections.Generic.List<Software> softwareList;
    public System.Collections.Generic.List<IEquipmentOption> hardwareList;

    public GameObject guiSoftwareItem;
    public GameObject guiHardwareItem;

    public void ListClicked(int _index)
    {
        Debug.Log("List: " + listlink.index);
        Debug.Log("List Clicked: " + _index);
    }

    /// <summary>
    /// Handles the per-row rating buttons. "Add" raises the program at _index by one, but only
    /// while it is below its MaxRating and the computer still reports AvailableRating above zero;
    /// "Sub" lowers it while it is above zero. Any other button name changes nothing but still
    /// refreshes the computer display. Example: a program at 2/3 on a computer with AvailableRating
    /// 1 goes to 3/3, and a second Add is then refused by the max check.
    /// </summary>
    public void ListButtonClicked(int _index, string _buttonName)
    {
        Debug.Log("Index: " + _index + " - Name: " + _buttonName);
        var computer = mainScreen.item.GetComputer();
        if (_buttonName == "Add")
        {
            Debug.Log("softwareList[_index].MaxRating" + softwareList[_index].Rating);
            Debug.Log("softwareList[_index].MaxRating" + softwareList[_index].MaxRating);
            Debug.Log("computer.AvailableRating" + computer.AvailableRating);
            if (softwareList[_index].CurrentRating < softwareList[_index].MaxRating && computer.AvailableRating > 0)
            {
                softwareList[_index].CurrentRating++;
                // Column 1 of the row holds the "current/max" text; it is rewritten in place, so
                // the list is not rebuilt.
                listlink.UpdateListItem(_index, 1, softwareList[_index].CurrentRating + "/" + softwareList[_index].MaxRating);
            }
        }

        if (_buttonName == "Sub")
        {
            if (softwareList[_index].CurrentRating > 0)
            {
                softwareList[_index].CurrentRating--;
                listlink.UpdateListItem(_index, 1, softwareList[_index].CurrentRating + "/" + softwareList[_index].MaxRating);
            }
        }

        // UpdateComputer redraws the bandwidth meter from Rating minus AvailableRating, so the new
        // rating shows up there as well.
        mainScreen.UpdateComputer();
    }

    public void TabClicked()
    {
        Debug.Log("Tab: " + tablink.index);
        mainScreen.UpdateGUI();
    }

    /// <summary>
    /// _i is the tab index: 0 loads software and 1 loads hardware, while any other value leaves the
    /// list and the button text untouched.
    /// </summary>
    public void LoadList(int _i)
    {
        if (_i == 0) //software
        {
            LoadSoftware(mainScreen.owner);
            softHard_ButtonText_link.text = "UNINSTALL";
        }

        if (_i == 1) //hardware
        {
            LoadHardware(mainScreen.owner);
            softHard_ButtonText_link.text = "UNINSTALL";
        }
    }

    /// <summary>
    /// Clears the list and adds one two-column row per running program. The prefab is set before
    /// each LoadData, so the rows use the software item layout. _owner is not read; the computer
    /// comes from mainScreen.item.
    /// </summary>
    public void LoadSoftware(CharacterDM _owner)
    {
        listlink.ClearData();

        var computer = mainScreen.item.GetComputer();
        softwareList = computer.RunningSoftware;

        for (var i = 0; i < softwareList.Count; i++)
        {
            var software = softwareList[i];
            var format = new FFD_ListControl.ListFormat();
            format.items = new string[2] { software.Name, software.CurrentRating+ "/" + software.MaxRating };
            listlink.listPrefab = guiSoftwareItem;
            listlink.LoadData(format);
        }
    }

    /// <summary>
    /// Follows the same pattern as LoadSoftware, with one name column per option and the hardware
    /// row prefab.
    /// </summary>
    public void LoadHardware(CharacterDM _owner)
    {
        listlink.ClearData();

        var computer = mainScreen.item.GetComputer();
        hardwareList = computer.Options;

        for (var i = 0; i < hardwareList.Count; i++)
        {
            var option = hardwareList[i];
            var format = new FFD_ListControl.ListFormat();
            format.items = new string[1] { option.Name};
            listlink.listPrefab = guiHardwareItem;
            listlink.LoadData(format);
        }
    }

    /// <summary>
    /// Acts on the selected row, and an index of -1 means nothing is selected. The tab index, not
    /// the last loaded list, picks which list the index reads. The removed item goes back to the
    /// owner's equipment, then UpdateGUI reloads both lists so that old indexes are replaced.
    /// </summary>
    public void Uninstall()
    {
        var index = listlink.index;
        if (index == -1)
            return;
        var computer = mainScreen.item.GetComputer();
        Debug.Log("Computer ID: " + computer.InstanceID);
        if (tablink.index == 0) //software
        {
            var software = softwareList[index];
            Debug.Log("Uninstall");
            Debug.Log(software.InstanceID);
            computer.UnloadSoftware(software);

            mainScreen.owner.RawCharacter.addEquipment(software);
        }

        if (tablink.index == 1) //hardware
        {
            var option = hardwareList[index];
            Debug.Log("Removing Hardware!");
            Debug.Log(option.InstanceID);
            computer.RemoveOption(option);

            mainScreen.owner.RawCharacter.addEquipment(option);
        }

        mainScreen.UpdateGUI();
    }
}
