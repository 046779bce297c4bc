/*
 * A popover placed at a given screen position that hands the typed text to a save callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SingleLineEditorPopover : ModalWindowInstant
{

    [SerializeField] RectTransform _box;
    [SerializeField] Text _title;
    [SerializeField] InputField _input;

    [SerializeField] Text _saveButtonText;
    [SerializeField] Text _closeButtonText;

    Action<string> _callbackOnSave;

    public void Setup(Vector3 position, Action<string> callbackOnSave, Action callbackOnClose)
    {
        float x = position.x;
        float y = position.y;
        // Only x and y are kept; z becomes zero.
        _box.position = new Vector3(x, y);

        _callbackOnSave = callbackOnSave;
        _callbackOnClose = callbackOnClose;
    }

    #region onClicked

    public void OnSaveBtn()
    {
        var text = _input.text;
        // Saving only passes the text on; nothing here closes the popover.
        _callbackOnSave(text);
    }

    #endregion

}
