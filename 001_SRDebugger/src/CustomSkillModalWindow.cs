/*
 * Dialog wrapping the custom-skill panel. Apply saves the panel, closes the window and runs the
 * completion callback, which is invoked directly, so it must not be null.
 */
using System;

public class CustomSkillModalWindow : ModalWindowInstant {
    
    [UnityEngine.SerializeField]
    private CustomSkillPanelVC _panel;
    
    private Action _onCompletion;

    public void Setup(SkillDM skill, _scripts.data_source.data_models.CharacterDM character, Action onCompletion) {
        _panel.Setup(skill, character);
        _onCompletion = onCompletion;
    }
    public void OnApplyBtn() {
        _panel.Save();
        CloseWindow();
        _onCompletion();
        OnDisable();
    }
}
