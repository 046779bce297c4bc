/*
 * Passes a term to the embedded editor and stores the close callback. On apply, it saves the
 * editor and then closes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CareerEditorModalWindow : ModalWindowInstant
{
    [SerializeField] CareerEditorVC _editor;

    public void Setup(TermDM term, Action callbackOnClose) {
        _callbackOnClose = callbackOnClose;
        _editor.Setup(term);
    }

    public void OnApplyBtn() {
        _editor.Save();
        CloseWindow();
    }
}
