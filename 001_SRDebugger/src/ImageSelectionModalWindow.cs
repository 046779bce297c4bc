/*
 * Dialog that passes the current PNG byte lists to the panel. On apply it returns the panel's
 * current list through the callback and then closes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ImageSelectionModalWindow : ModalWindowInstant
{
    [SerializeField] private ImageSelectionPanelVC _panel;

    private Action<List<byte[]>> _onApplyCallback;

    public void Setup(List<byte[]> currentPngBytes, Action<List<byte[]>> onApplyCallback) {
        _panel.Setup(currentPngBytes);
        _onApplyCallback = onApplyCallback;
    }

    public void OnApplyBtn() {
        _onApplyCallback(_panel.CurrentPngBytes);
        CloseWindow();
    }
}
