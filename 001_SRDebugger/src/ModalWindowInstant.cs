/*
 * Modal window without animation: Show does nothing and Hide removes the window immediately.
 */
using System;
using UnityEngine;

public class ModalWindowInstant : ModalWindow
{
    protected override void Awake()
    {
    }

    public override void Show() { }
    
    public override void Hide(Action callback)
    {
        base.Hide(callback);
        Remove();
    }
}
