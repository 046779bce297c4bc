/*
 * Shows the character's pension, debt and cash as editable integers and writes them back together.
 * A field that does not parse keeps the model's current value.
 */
using UnityEngine;
using UnityEngine.UI;

public class FinancesPanelVC : UpdatableVC
{
    [SerializeField]
    private InputField _pension;
    [SerializeField]
    private InputField _debt;
    [SerializeField]
    private InputField _cash;
    public override void UpdateView() {
        base.UpdateView();
        _pension.text = DataModel.Character.Pension.ToString();
        _debt.text = DataModel.Character.Debt.ToString();
        _cash.text = DataModel.Character.Cash.ToString();
    }

    public void Save() {
        var newPension = 0;
        var newDebt = 0;
        var newCash = 0;

        // int.TryParse rejects empty, non-numeric and out-of-range text. For example, "150" yields
        // 150, while "abc" or "" fails.
        var pensionParsed = int.TryParse(_pension.text, out newPension);
        var debtParsed = int.TryParse(_debt.text, out newDebt);
        var cachParsed = int.TryParse(_cash.text, out newCash);
        
        // Each failed parse falls back to the stored value. Typing "abc" into cash leaves Cash
        // unchanged, while the other two fields still save.
        newPension = pensionParsed ? newPension : DataModel.Character.Pension;
        newDebt = debtParsed ? newDebt : DataModel.Character.Debt;
        newCash = cachParsed ? newCash : DataModel.Character.Cash;
        
        DataModel.Character.OverwriteFinances(newPension, newDebt, newCash);
    }
}
