/*
 * Refreshes three text fields with the character's pension, debt and cash from the base class's
 * data model each time the view updates, after the base update has run.
 */
using com.torbelio.Traveller;
using com.torbelio.Traveller.DataModel;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FinancesVC : UpdatableVC
{
    [SerializeField] private Text _pension;
    [SerializeField] private Text _debt;
    [SerializeField] private Text _cash;


    public override void UpdateView()
    {
        base.UpdateView();
        _pension.text = DataModel.Character.Pension.ToString();
        _debt.text = DataModel.Character.Debt.ToString();
        _cash.text = DataModel.Character.Cash.ToString();
    }
}
