using System.Collections.Generic;
using com.torbelio.Traveller.DataModel.Equipment;
using UnityEngine;

/// <summary>
/// Fills the attack list with empty slots; roll results arrive later through UpdateResults.
/// </summary>
public class FFD_Attack_AttackDamage : MonoBehaviour
{
    /*=================Class Variables==================*/
        public FFD_Attack_MainScreen mainScreen;

        public FFD_ShiftingScrollWindow attackList;
    /*=================================================*/
        public void ClearAttacks()
    {
        attackList.ClearData();
        mainScreen.coreWindow.applyButton.interactable = false;
    }

    public void LoadAttacks(IEquipment _item, FFD_Attack_Method.AttackModes _mode)
    {   
        if(_item == null)
        {
            Debug.Log("Loading attacks for: Unarmed");
            Debug.Log("               Mode: " + _mode.ToString());
        }
        else
        {
            Debug.Log("Loading attacks for: " + _item.Name);
            Debug.Log("               Mode: " + _mode.ToString());
        }

        // Cleared before the mode check, so Unarmed mode leaves an empty list.
        ClearAttacks();
        if(_mode == FFD_Attack_Method.AttackModes.Unarmed)
        {
            return;
        }

        List<FFD_ListControl.ListFormat> _attacks = new List<FFD_ListControl.ListFormat>();

        int _maxAttacks = 1; //bare minimum of 1 attack generated
        if(_item == null) // unarmed attacks
        {
            _maxAttacks = 1; // unarmed can only have 1 atack
        }
        else if( _mode == FFD_Attack_Method.AttackModes.Fullauto && //if we are using fullauto mode
                (_item is IAutomaticWeapon)) //and current weapon has fullauto capabilities
        {
            // Full auto makes one slot per point of AutoRating; 0 or less makes no slots.
            _maxAttacks = ((IAutomaticWeapon)_item).AutoRating; //Adjust the total number of auto attacks 
        }

        for(int i = 0; i < _maxAttacks; i++)
        {
            FFD_ListControl.ListFormat _newAttack = new FFD_ListControl.ListFormat();

            string Label1 = ""; //it's easier to set the data now so we know this works
            string Label2 = "";

            _newAttack.items = new string[]{ Label1, Label2 };
            
            // A single value here lets the row act as a button.
            _newAttack.data = new float[]{ 1 }; //blank data to mainly serve as a button

            _attacks.Add(_newAttack); //this will store all attacks we made
        }

        attackList.LoadData(_attacks); //now we load the attacks into the attack list window
        //this is all that's required here, the attacks can't be sent here yet until we've made our rolls

    }

    public void UpdateResults(List<AttackPanelVC.AttackResult> _results)
    {
        // Apply is enabled only when every slot has a result.
        if(_results.Count == attackList.data.Count)
        {
            mainScreen.coreWindow.applyButton.interactable = true;
        }
        else
        {
            mainScreen.coreWindow.applyButton.interactable = false;
        }
        //This function updates the interface to show the results of attacks rolls
        for(int i = 0; i < _results.Count; i++)
        {
            // Results whose guiIndex is outside the list are skipped, and a negative index would
            // throw.
            if(_results[i].guiIndex < attackList.data.Count)
            {
                Debug.Log("Update Button: " + _results[i].guiIndex.ToString());
                attackList.data[_results[i].guiIndex].listScriptLink.textLinks[0].text = _results[i].attackRoll.ToString();
                attackList.data[_results[i].guiIndex].listScriptLink.textLinks[1].text = _results[i].damageRoll.ToString();
                // The new single-entry array is replaced so rows have values after a roll.
                attackList.data[_results[i].guiIndex].listScriptLink.values = new float[1]; //so there's no error for values
                attackList.data[_results[i].guiIndex].listScriptLink.values[0] = (float)0;
            }
        }
    }

    public void AttackClicked(int _index, string _name)
    {
        attackList.JumpTo(_index);

        mainScreen.RollAttack(_index);
        //called when the player decides to roll an attack manually
    }
}
