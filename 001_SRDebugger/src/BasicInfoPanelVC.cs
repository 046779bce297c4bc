/*
 * Edits the character's name, age, sex and race inside its modal window. Each time the panel is
 * enabled, the controls are refilled from the character model. Apply reads them back and writes
 * them in a single OverwriteBasics call. It then flags the avatar view to change its image and
 * closes the window.
 */
using System.Collections.Generic;
using System.Linq;
using com.torbelio.Traveller.utility;
using UnityEngine;
using UnityEngine.UI;

public class BasicInfoPanelVC : UpdatableVC
{
    [SerializeField] BasicInfoModalWindow _window;
    [SerializeField] InputField _name;
    [SerializeField] InputField _age;
    [SerializeField] Dropdown _raceDropdown;
    [SerializeField] Toggle _femaleBtn;
    [SerializeField] Toggle _maleBtn;
    
    protected override void OnEnable() {
        base.OnEnable();
        _name.text = DataModel.Character.Name;
        _age.text = DataModel.Character.Age.ToString();

        // Any sex other than FEMALE turns on the male toggle.
        if (DataModel.Character.Sex == _scripts.data_source.data_models.Gender.FEMALE) {
            _femaleBtn.isOn = true;
        }
        else {
            _maleBtn.isOn = true;
        }

        // Options are rebuilt on each enable and sorted by race name.
        _raceDropdown.options.Clear();
        List<RaceDM> races = DataModel.Races();
        races = races.OrderBy(obj => obj.Name).ToList();
        // Races are matched by name. If the character's race is not in the list, the first option,
        // index 0, stays selected.
        int raceIndex = 0;
        for (int i = 0; i < races.Count; i++) {
            Dropdown.OptionData option = new Dropdown.OptionData(races[i].Name);
            _raceDropdown.options.Add(option);
            if (DataModel.Character.Race.Name == races[i].Name) {
                raceIndex = i;
            }
        }
        _raceDropdown.value = raceIndex;
    }

    public void OnApplyBtn() {
        string name = _name.text;
        int age;
        // Empty or non-numeric text is refused with a hint, and the window stays open.
        if (!int.TryParse(_age.text, out age)) {
            NavManager.ShowModalWindow(ModalID.HINT, (window) => ((HintModalWindow)window).Setup(HintIcon.Yellow, "Please enter the age as a number!"), ModalWindowMode.ON_TOP);
            return;
        }
        // The race goes to the model as its displayed name, which is why the options are built
        // from race names.
        string race = _raceDropdown.options[_raceDropdown.value].text;
        _scripts.data_source.data_models.Gender sex =
            _femaleBtn.isOn ? _scripts.data_source.data_models.Gender.FEMALE : _scripts.data_source.data_models.Gender.MALE;
        DataModel.Character.OverwriteBasics(name, age, race, sex);

        // Sets ChangeImage on the first AvatarVC found in the scene.
        Object.FindObjectOfType<AvatarVC>().ChangeImage = true;
        _window.CloseWindow();
    }
}
