/*
 * Creates a user-defined sub-skill under an existing skill. Setup stores the parent skill and the
 * character and titles the window. It also caps both text fields at their character limits. Save
 * builds the new skill from the two fields and registers it in two places: on the raw character
 * and as a child of the parent skill.
 */
using com.torbelio.Traveller;
using com.torbelio.Traveller.DataModel;
using UnityEngine;
using UnityEngine.UI;
using CustomSkill = com.torbelio.Traveller.DataModel.CustomSkill;

public class CustomSkillPanelVC : UpdatableVC {
    [SerializeField]
    private InputField _customSkill;
    [SerializeField]
    private InputField _description;

    [SerializeField]
    private Text _ModalWindowHeader;
    
    #region callback

    private _scripts.data_source.data_models.CharacterDM _characterData;
    private SkillDM _parent;

    #endregion
    
    public void Save() {
        // The new skill records the current user ID and the parent's raw skill. Its last argument
        // is left at its default value.
        var newSkill = new CustomSkill(_customSkill.text, _description.text,
            DataManager.UserID,
            _parent.rawSkill,
            default);
        _characterData.rawCharacter.addSkill(newSkill);
        // The skill is added to the raw character first and then attached to the parent skill
        // model.
        _parent.AddChild(_characterData, newSkill);
    }

    public void Setup(SkillDM parent, _scripts.data_source.data_models.CharacterDM characterData){
        _characterData = characterData;
        _parent = parent;
        // Example: a parent skill named Pilot gives the header "Create Custom Pilot Skill".
        _ModalWindowHeader.text = "Create Custom " + parent.rawSkill.Name + " Skill";
        
        _customSkill.onValueChanged.AddListener(a => {
            //Field "_customSkill" has limit of characters
            ExceedMaxCharacters(_customSkill);
        });
        _description.onValueChanged.AddListener(a => {
            //Field "_description" has limit of characters
            ExceedMaxCharacters(_description);
        });
    }

    private void ExceedMaxCharacters(InputField field) {
        // Once the length reaches the limit, the text is trimmed to it. With a limit of 20, a
        // pasted 25-character string keeps only its first 20 characters.
        if (field.text.Length >= field.characterLimit) {
            field.text = field.text.Substring(0, field.characterLimit);
        }
    }
}
