/*
 * A tab button that shows the character's name, or "No name" when the name is empty, above a
 * summary of age, sex and race.
 */
using com.torbelio.Traveller.DataModel;
using UnityEngine;
using UnityEngine.UI;

public class CharacterButtonVC : TabButtonVC
{
    [SerializeField] private Text _characterName;
    [SerializeField] private Text _summary;

    public override void UpdateView()
    {
        base.UpdateView();
        string name = DataModel.Character.Name;
        _characterName.text = string.IsNullOrEmpty(name) ? "No name" : name;
        _summary.text = AgeString() + " • " + DataModel.Character.Sex + " • " + DataModel.Character.Race.Name;
    }

    private string AgeString()
    {
        int age = DataModel.Character.Age;
        // Only ages above 1 take the plural, so 0 gives "0 year".
        string years = age > 1 ? " years": " year";
        return age + years;
    }
}
