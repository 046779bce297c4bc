using UnityEngine;
using UnityEngine.UI;

namespace _scripts.character_sheet.modal_windows.alert
{
    /// <summary>
    /// Tells the user of an outcome, such as a failed import, with a title and a message; the
    /// close button dismisses it.
    /// </summary>
    public class AlertModalWindow : ModalWindowInstant
    {
        [SerializeField]
        private Text titleText;

        [SerializeField]
        private Text messageText;

        public void Setup(string title, string message)
        {
            titleText.text = title;
            messageText.text = message;
        }
    }
}
