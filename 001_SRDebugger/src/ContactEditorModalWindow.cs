/*
 * Dialog that shows a contact editor and, on apply, saves the edit before closing.
 */
using System;

public class ContactEditorModalWindow : ModalWindowInstant {
    [UnityEngine.SerializeField]
    private ContactEditorVC _editor;

    public void Setup(ContactDM contact, Action callbackOnClose) {
        _callbackOnClose = callbackOnClose;
        _editor.Setup(contact);
    }

    public void OnApplyBtn() {
        _editor.Save();
        CloseWindow();
    }
}
