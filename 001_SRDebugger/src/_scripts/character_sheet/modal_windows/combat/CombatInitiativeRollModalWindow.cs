using System;
using com.torbelio.Traveller.DataModel;
using UnityEngine;

namespace _scripts.character_sheet.modal_windows.combat
{
    /// <summary>
    /// Initiative roll window: its panel edits the round's Initiative in place and calls OnApplyBtn
    /// once the values are stored there.
    /// </summary>
    public class CombatInitiativeRollModalWindow : ModalWindowInstant
    {
        [SerializeField] private CombatInitiativeRollPanelVC _panel;

        private Action _callbackOnApply;

        public void Setup(Initiative initiative, Action callbackOnApply)
        {
            _callbackOnApply = callbackOnApply;
            _panel.Setup(initiative);
        }

        public void OnApplyBtn()
        {
            _callbackOnApply?.Invoke();
            CloseWindow();
        }
    }
}
