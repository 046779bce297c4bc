/*
 * Sets up the application object that lasts for the whole run. On Start it keeps itself across
 * scene loads, fixes the frame rate, initialises tweening and attaches the navigation and audio
 * managers. It also answers shared data model requests through the locator. AssignDataManager sets
 * the data model and DestroyDataManager clears it, so requests get null until a model is assigned.
 * Other code can defer work with InvokeFromQueue, and those actions run in App's next Update.
 */
using System;
using System.Collections.Generic;
using com.torbelio.Traveller;
using UnityEngine;
using UnityEngine.EventSystems;
using DataManager = com.torbelio.Traveller.DataManager;
using DG.Tweening;

public class App : MonoSingleton<App>
{
    public static bool InputEnabled { get; private set; }
    /// <summary>
    /// Holds the event system that DisableInput captured, so that EnableInput can switch the same
    /// one back on. It stays null until DisableInput has found a current event system.
    /// </summary>
    private static EventSystem _uiEventSystem;
    private static List<Action> _actionsQueue;
    private static IDataModel _dataModel;

    private void Start()
    {
        DontDestroyOnLoad(gameObject);
        Application.targetFrameRate = 60;
        _ = DOTween.Init(false, false);

        _ = gameObject.AddComponent<NavigationManager>();
        _ = gameObject.AddComponent<AudioManager>();
        // Each ReqSharedDataModel request gets whatever _dataModel holds at that moment, so it
        // reflects later Assign or Destroy calls.
        Locator.L.Register<ReqSharedDataModel, IDataModel>(OnDataModelRequest);

        Application.runInBackground = true;
    }

    public static void AssignDataManager(DataManager dm)
    {
        _dataModel = new DataManagerAdapter(dm);
    }
    public static void DestroyDataManager()
    {
        _dataModel = null;
    }

    private void OnApplicationQuit()
    {
        // On quit the character is saved first, then the model is told it is closing. Nothing runs
        // if no data manager was assigned.
        if(_dataModel != null)
        {
            _dataModel.Character?.Save(true);
            _dataModel.OnClosing();
        }
    }
    public static void EnableInput()
    {
        // Does nothing if DisableInput never captured an event system, and InputEnabled then stays
        // unchanged.
        if (_uiEventSystem != null)
        {
            _uiEventSystem.enabled = true;
            InputEnabled = true;
        }
    }
    public static void DisableInput()
    {
        if (EventSystem.current != null)
        {
            _uiEventSystem = EventSystem.current;
            EventSystem.current.enabled = false;
            InputEnabled = false;
        }
    }
    /// <summary>
    /// Actions are only stored here, to run later in Update. Null is ignored, and the list is
    /// created on first use.
    /// </summary>
    public static void InvokeFromQueue(Action action)
    {
        if (action == null)
        {
            return;
        }

        if (_actionsQueue == null)
        {
            _actionsQueue = new List<Action>();
        }
        _actionsQueue.Add(action);
    }

    private void Update()
    {
        // The system back button (Escape on desktop) goes out as a message to the screens and modals.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Hub.H.Send(new MsgSystemBackButtonWasPressed());
        }

        if (_actionsQueue != null && _actionsQueue.Count > 0)
        {
            // Drains from the last entry back to the first, so actions run newest first. The index
            // is read again after each removal, so an action queued while the drain runs is picked
            // up in the same pass.
            int index = _actionsQueue.Count - 1;

            while (index >=0)
            {
                _actionsQueue[index].Invoke();
                _actionsQueue.RemoveAt(index);
                index = _actionsQueue.Count - 1;
            }
        }
    }    

    private IDataModel OnDataModelRequest(ReqSharedDataModel req)
    {
        return _dataModel;
    }
}
