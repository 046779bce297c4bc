/*
 * While the character is dead or unconscious, the cover image catches raycasts and so blocks
 * clicks on what lies beneath. Pressing it shows a yellow hint modal. In any other state, raycasts
 * pass through the image.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using _scripts.character_sheet.modal_windows;

public class CombatTabButtonCoverVC : UpdatableVC
{
    public override void UpdateView()
    {
        base.UpdateView();

        HashSet<com.torbelio.Traveller.DataModel.ManualHealthState> healthStates = DataModel.Character.States();

        // Either state alone is enough to block the combat tab.
        if (
            healthStates.Contains(com.torbelio.Traveller.DataModel.ManualHealthState.STATE_Dead)
                || healthStates.Contains(com.torbelio.Traveller.DataModel.ManualHealthState.STATE_Unconscious)
            )
        {
            GetComponent<Image>().raycastTarget = true;
        }
        else
        {
            GetComponent<Image>().raycastTarget = false;
        }
    }

    public void OnPressed()
    {
        Action<ModalWindow> setup = (window) =>
        {
            (window as HintModalWindow).Setup(HintIcon.Yellow, "Please exit the healing\nbefore going into a combat!");
        };

        NavManager.ShowModalWindow(ModalID.HINT, setup, ModalWindowMode.NEXT);
    }
}
