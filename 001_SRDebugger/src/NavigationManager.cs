using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using TorbeLio.NavigationStack;

public class NavigationManager : MonoBehaviour
{
    public static NavigationManager _instance;
    /// <summary>
    /// name of the next scene to load
    /// </summary>
    private string _nextScene;

    private NavigationReferences _currentReferences;

    private ScreenID _nextScreenId;
    private NavigationTransition _currentTransition;
    private List<ModalWindow> _currentModals;
        
    // (ModalID, func to setup)
    private List<KeyValuePair<ModalID, Action<ModalWindow>>> _modalQueue;

    public ScreenID CurrentScreenId { get; private set; }
    public NavigationScreen CurrentScreen => _currentReferences.ScreenFromId(CurrentScreenId);

    /// <summary>
    /// A second instance logs an error but still takes over _instance, so the newest manager wins.
    /// </summary>
    private void Awake()
    {
        if (_instance)
        {
            Log.Error("Creating a second instance of " + GetType());
        }

        _instance = this;

        _currentModals = new List<ModalWindow>();
        _modalQueue = new List<KeyValuePair<ModalID, Action<ModalWindow>>>();

        // Loading goes through the "Loading" scene by default; callers turn this off to load the
        // target scene directly.
        UseLoadingScene = true;

        Locator.L.Register<ReqNavigationManager, NavigationManager>(OnNavigationManagerRequest);
    }

    private void Start()
    {
        Hub.H.Subscribe<MsgSystemBackButtonWasPressed>(OnSystemBackButtonWasPressed);
        Setup();
    }

    private void OnDisable()
    {
        Locator.L.Unregister<ReqNavigationManager, NavigationManager>(OnNavigationManagerRequest);
        Hub.H.Unsubscribe<MsgSystemBackButtonWasPressed>(OnSystemBackButtonWasPressed);
    }

    #region Requests and Messages

    private NavigationManager OnNavigationManagerRequest(ReqNavigationManager req)
    {
        return this;
    }

    /// <summary>
    /// On the login screen the back button quits the app; anywhere else it goes one level up, if a
    /// parent screen exists.
    /// </summary>
    private void OnSystemBackButtonWasPressed(MsgSystemBackButtonWasPressed msg)
    {
        if (CurrentScreenId == ScreenID.Login)
        {
            UnityEngine.Application.Quit();
            return;
        }
        GoUp();
    }

    // Loading scene will be loaded with delay in a coroutine, some loading updates may be included in loading
    //  screen itself - this function allows specifying a delay in loading/unloading second scene, because
    //  this scene may be needed for the loading scene to display properly
    public bool UseLoadingScene { get; set; }

    #endregion

    #region Navigation functions

    private void LoadNextScene(string name)
    {
        // All running tweens are killed before the scene swap, so no tween callback runs against
        // destroyed objects or fires a pending Remove/EnableInput.
        DOTween.KillAll();

        // The target is kept in a field because it is needed again after "Loading" has finished
        // loading.
        _nextScene = name;

        Hub.H.Send(new MsgSceneWillChange(_nextScene));

        if (UseLoadingScene)
        {
            // The real target is loaded later from OnLevelWasLoaded once "Loading" is up.
            UnityEngine.Application.LoadLevel("Loading");
        }
        else
        {
            UnityEngine.Application.LoadLevel(_nextScene);
        }
        
    }
    
    IEnumerator LoadNextSceneAsync()
    {
        // The fixed one-second wait keeps the loading scene visible before the async load starts.
        yield return new WaitForSeconds(1.0f);
        yield return UnityEngine.Application.LoadLevelAsync(_nextScene);
    }

    /// <summary>
    /// This runs for every scene load, on this manager that survives scene changes: "Loading"
    /// starts the delayed load, any other scene finishes the pending navigation through Setup.
    /// </summary>
    private void OnLevelWasLoaded(int level)
    {
        if(UnityEngine.Application.loadedLevelName == "Loading")
        {
            StartCoroutine(LoadNextSceneAsync());
        }
        else
        {
            Setup();
        }
    }

    /// <summary>
    /// called after re-loading, this will deal with postponed transition to new screen
    /// </summary>
    private void Setup()
    {
        // turn off all screens, scene will activate what it needs
        foreach (var screen in FindObjectsOfType<NavigationScreen>())
        {
            screen.gameObject.SetActive(false);
        }

        // CurrentScreenId is reset so the GoTo below never returns early on equal IDs after a
        // reload.
        CurrentScreenId = ScreenID.None;
        _currentReferences = FindObjectOfType<NavigationReferences>();

        // scene might have no screens at all
        if (_currentReferences != null)
        {
            // With no pending screen, for example on first start, the scene's default screen is
            // shown.
            if (_nextScreenId == default(ScreenID))
            {
                _nextScreenId = _currentReferences.DefaultScreenId;
            }

            // The unfinished transition that caused the reload is cleared first, since GoTo
            // refuses to start while one exists; its setup callback is carried over to the new
            // screen.
            if (_currentTransition != null)
            {
                var setup = _currentTransition.Setup;
                _currentTransition = null;
                GoTo(_nextScreenId, setup);
            }
            else
            {
                GoTo(_nextScreenId);
            }
        }
    }

    #endregion

    #region Navigation methods called by js/gui

    /// <summary>
    /// function for navigating/showing screens, contains the main logic;
    /// changes between screens that are in the same scene, initializes loading of the scene that contains next screen to show etc.
    /// </summary>
    public void GoTo(ScreenID id, Action<NavigationScreen> setup = null)
    {
        Debug.Log("GoTo" + id);
        // Navigating to the screen already shown does nothing, not even the free-version canvas
        // update.
        if (CurrentScreenId == id)
        {
            return;
        }
        if (FreeVersionCanvasController.Instance != null)
        {
            try
            {
                // The free-version canvas is active only on character selection; a failure here is
                // logged and does not stop navigation.
                FreeVersionCanvasController.Instance.Activate(id == ScreenID.CharacterSelection);
            }
            catch(Exception ex)
            {
                Debug.LogError(ex);
            }
        }
        if (_currentTransition != null)
        {
            Log.Error("Trying to change screen during a transition! Requested screen: " + id + " Transition: from " +
                        _currentTransition.PreviousId + " to " + _currentTransition.NextId);
            return;
        }

        if (id == default(ScreenID))
        {
            Log.Error("Wrong ScreenID!");
            return;
        }

        // this will be enabled at the end of transition
        App.DisableInput();

        // Open and queued modals are forgotten on every screen change; the list is cleared without
        // closing them.
        _currentModals.Clear();
        _modalQueue.Clear();

        _nextScreenId = id;

        // When the target lives in another scene newScreen stays null, and the transition reports
        // back with null to trigger a scene load.
        bool isCurrentScene = NavigationScheme.SceneForTarget(_nextScreenId) == UnityEngine.Application.loadedLevelName;

        NavigationScreen currentScreen = _currentReferences.ScreenFromId(CurrentScreenId);
        NavigationScreen newScreen = isCurrentScene ? _currentReferences.ScreenFromId(_nextScreenId) : null;

        _currentTransition = new NavigationTransition();
        _currentTransition.Launch(this, currentScreen, CurrentScreenId, newScreen, _nextScreenId, setup);
    }

    /// <summary>
    /// goes up one screen in the hierarchy
    /// </summary>
    public void GoUp()
    {
        // Only returns None in the scheme as shown, so GoUp never navigates.
        ScreenID id = NavigationScheme.UpperScreenId(CurrentScreenId);
        if (id != ScreenID.None)
        {
            GoTo(id);
        }
    }

    #endregion

    #region Screen transition


    public void OnScreenTransitionFinished(NavigationScreen newScreen = null)
    {
        if (_currentTransition == null)
        {
            Log.Error("OnScreenTransitionFinished called but there is no transition!");
            return;
        }
            
        // transition already done
        if (newScreen != null)
        {
            _currentTransition = null;
            ScreenID previousScreenId = CurrentScreenId;
            CurrentScreenId = _nextScreenId;
            // Cleared so the next Setup falls back to the scene default unless a new GoTo sets it.
            _nextScreenId = ScreenID.None;

            Hub.H.Send(new MsgScreenDidChange(previousScreenId, CurrentScreenId));

            // and NOW we want to allow input again
            App.EnableInput();
        }
        // new scene loading is required
        else
        {
            LoadNextScene(NavigationScheme.SceneForTarget(_nextScreenId));
        }
    }

    #endregion

    #region Modal Windows

    /// <param name="id">id of the window to show</param>
    /// <param name="mode">if more than one modal window added, it may be wanted to close previous ones,
    /// or add new one on top of even previous, or simply show it in normal stack</param>
    public void ShowModalWindow(ModalID id,  Action<ModalWindow> setup = null, ModalWindowMode mode = ModalWindowMode.NEXT)
    {
        Debug.Log("ShowModalWindow("+ id + ") mode= " + mode);
        // NEXT queues the window while any modal is open; ON_TOP always stacks; CLOSE_PREVIOUS
        // closes only the topmost one before showing.
        if (mode == ModalWindowMode.NEXT)
        {
            print("mode == ModalWindowMode.NEXT");
            if (_currentModals.Count > 0)
            {
                print("Additional Window: " + id);
                _modalQueue.Add(new KeyValuePair<ModalID, Action<ModalWindow>>(id, setup));
                return;
            }
            print("First Window");
        }
        else if (mode == ModalWindowMode.ON_TOP)
        {
            print("displaying on top");
        }
        else if (mode == ModalWindowMode.CLOSE_PREVIOUS)
        {
            print("display modal closing previous");
            if (_currentModals.Count > 0)
            {
                _currentModals.Last().CloseWindow();
            }
        }
        else
        {
            Log.Error("unknown mode of showing ModalWindow: " + mode);
            return;
        }

        SetupModal(id, setup);
    }

    private void SetupModal(ModalID id, Action<ModalWindow> setup)
    {
        var window = NavigationScheme.ModalForId(id);
        if (window == null)
        {
            Log.Error("problem, can't find modal window with id: " + id);
            return;
        }

        if (window.CanvasBased)
        {
            // Canvas windows are parented to the current screen's parent; this needs a current
            // screen, so it fails while CurrentScreenId is None.
            Transform canvas = _currentReferences.ScreenFromId(CurrentScreenId).transform.parent;
            window.transform.SetParent(canvas, false);
        }
        else
        {
            window.transform.parent = Camera.main.transform;
            // distance from camera: this is not super robust, because transform scale may screw it up...
            X_GameObject.SetPositionZ(window.transform, 200 - _currentModals.Count * 50);
        }

        if (setup != null)
        {
            // Setup runs before Show, so values are in place before the show animation starts.
            setup(window);
        }

        _currentModals.Add(window);
        window.Show();
    }

    public void OnModalWindowClosed(ModalWindow window)
    {
        if (_currentModals.Count <= 0)
        {
            Log.Error("how can we close window when there are none?");
            return;
        }

        // A window closed out of order is still removed; the error is only logged.
        if (_currentModals[_currentModals.Count - 1] != window)
        {
            Log.Error("Closing wrong modal window!");
        }

        _currentModals.Remove(window);

        // The next queued window opens only after the stack is fully empty, in queue order.
        if (_currentModals.Count == 0 && _modalQueue.Count > 0)
        {
            Debug.Log("ShowModalWindow from Queue: " + _modalQueue[0].Key);
            ShowModalWindow(_modalQueue[0].Key, _modalQueue[0].Value, ModalWindowMode.NEXT);
            // The entry is removed after the show call, so index 0 is read before it shifts.
            _modalQueue.RemoveAt(0);
        }
    }
    #endregion
}

#region Requests and messages sent via Messenger

// request singleton ref
public class ReqNavigationManager
{
}

// request screen to go to - will be turned into navigation
public class MsgScreenShouldChange
{
    public ScreenID Id { get; private set; }

    public MsgScreenShouldChange(ScreenID id)
    {
        Id = id;
    }
}
    
public class MsgScreenShouldChangeToUpper
{
}

// screen did change - from what to what
public class MsgScreenDidChange
{
    public ScreenID PreviousId { get; private set; }
    public ScreenID CurrentId { get; private set; }

    public MsgScreenDidChange(ScreenID previousId, ScreenID currentId)
    {
        this.PreviousId = previousId;
        this.CurrentId = currentId;
    }
}

// scene will load another one  - from what to what
public class MsgSceneWillChange
{
    public string SceneName { get; private set; }

    public MsgSceneWillChange(string sceneName)
    {
        SceneName = sceneName;
    }
}

#endregion
