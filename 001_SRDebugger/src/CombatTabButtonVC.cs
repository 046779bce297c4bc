/*
 * On each UpdateView, disables the combat tab toggle while the character is dead or unconscious,
 * and enables it otherwise.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CombatTabButtonVC : TabButtonVC
{
    public override void UpdateView()
    {
        base.UpdateView();

        HashSet<com.torbelio.Traveller.DataModel.ManualHealthState> healthStates = DataModel.Character.States();

        if (
            healthStates.Contains(com.torbelio.Traveller.DataModel.ManualHealthState.STATE_Dead)
                || healthStates.Contains(com.torbelio.Traveller.DataModel.ManualHealthState.STATE_Unconscious)
            )
        {
            GetComponent<Toggle>().interactable = false;
        }
        else
        {
            GetComponent<Toggle>().interactable = true;
        }
    }
}
