/*
 * Hands a data manager to the shared remote addressable manager, gives it this panel's progress
 * indicator, and waits for its processing to finish before going to the character selection
 * screen. Initialize drives all of it: it sets up the manager and starts the coroutine that checks
 * the manager's flag once per second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using com.torbelio.Traveller;
using DataModelManager = com.torbelio.Traveller.DataManager;
using RPGSuiteCloud;
using System;

public class AddressableDownloadPanelVC : MonoBehaviour
{
    [SerializeField] ProgressIndicator indicator;

    NavigationManager navManager;

    private Action moveToCharacterSelectionScreen;

    RemoteAddressableManager remoteAddressableManager;

    public void Initialize(DataModelManager dm)
    {
        navManager = NavigationManager._instance;
        Debug.Log("Hit addressables Panel");

        moveToCharacterSelectionScreen = () =>
        {
            navManager.GoTo(ScreenID.CharacterSelection, null);
        };

        // Config for the remote addressable manager.
        remoteAddressableManager = RemoteAddressableManager.Instance;
        remoteAddressableManager.progressIndicator = indicator;
        remoteAddressableManager.Initialize(dm);     
        StartCoroutine(OnAddressableDownloadControllerFinished(moveToCharacterSelectionScreen));
    }


    IEnumerator OnAddressableDownloadControllerFinished(Action next)
    {
        int waitTimeSeconds = 0;
        // The flag is checked before any wait, so processing that has already finished moves on at
        // once. Processing that finishes 2.5 seconds in is seen at the 3-second check.
        while (!remoteAddressableManager.isProcessingComplete)
        {
            Debug.Log("Wait for: " + waitTimeSeconds + " seconds.");
            waitTimeSeconds++;
            yield return new WaitForSeconds(1);
        }             
        next();
    }

}
