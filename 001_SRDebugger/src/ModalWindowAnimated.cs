/*
 * Modal window whose show and hide run animation actions that subclasses assign in Awake; Show
 * disables input first, and Hide stores the callback before animating.
 */
using System;
using UnityEngine;

public class ModalWindowAnimated : ModalWindow
{
    public float     ShowTweenTime = 0.2f;
    public float     HideTweenTime = 0.2f;
    
    public Transform Box;

    protected Action _showAnimation;
    protected Action _hideAnimation;
    
    protected override void Awake()
    {
        throw new NotImplementedException("Setup animation tweens in Awake!");
    }

    public override void Show()
    {
        App.DisableInput();
        _showAnimation();
    }

    public override void Hide(Action callback)
    {
        base.Hide(callback);
        _hideAnimation();
    }

}
