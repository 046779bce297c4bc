/*
 * Base behaviour for modal windows. On enable it fetches the navigation manager and listens for
 * the system back button. Closing runs CloseWindow, then Hide, then Remove. Hide disables input
 * and stores an optional callback, and Remove runs that callback, re-enables input and destroys
 * the window, so input stays disabled until Remove runs.
 */
using System;
using UnityEngine;


// parent class with messages made for UIModal windows
public class ModalWindow : MonoBehaviour
{
    public bool CanvasBased = true;

    protected NavigationManager _navigationManager;
    protected Action           _callbackOnClose;

    /// <summary>
    /// Throwing forces subclasses to override Awake; ModalWindowInstant does so with an empty body.
    /// </summary>
    protected virtual void Awake()
    {
        throw new NotImplementedException("Use ModalWindowInstant if you don't need animations!");
    }

    protected virtual void OnEnable()
    {
        _navigationManager = Locator.L.Request<ReqNavigationManager, NavigationManager>(new ReqNavigationManager());
        Hub.H.Subscribe<MsgSystemBackButtonWasPressed>(OnSystemBackButtonWasPressed);
    }
    protected virtual void OnDisable()
    {
        Hub.H.Unsubscribe<MsgSystemBackButtonWasPressed>(OnSystemBackButtonWasPressed);
    }
    
    /// <summary>
    /// Presses are ignored while App.InputEnabled is false.
    /// </summary>
    private void OnSystemBackButtonWasPressed(MsgSystemBackButtonWasPressed msg)
    {
        if (App.InputEnabled)
        {
            CloseWindow();
        }
    }

    public virtual void Show()
    {
        throw new NotImplementedException();
    }
    public virtual void Hide(Action callback = null)
    {
        App.DisableInput();
        if (callback != null)
        {
            Debug.Log("Hide");
            _callbackOnClose = callback;
        }
    }
    public virtual void Remove()
    {
        if (_callbackOnClose != null)
        {
            Debug.Log("Remove");
            _callbackOnClose.Invoke();
        }
        App.EnableInput();
        Destroy(gameObject);
    }

    public void OnCloseBtn()
    {
        CloseWindow();
    }

    public virtual void CloseWindow()
    {
        if (FFD_MasterLink.Instance != null)
        {
            FFD_MasterLink.Instance.UpdateAllScreens();
        }

        Debug.Log("closing window: " + this.Path());
        // Hide is called here without a callback, so Remove runs only a callback stored by an
        // earlier Hide call.
        _navigationManager.OnModalWindowClosed(this);
        Hide();
    }
}
