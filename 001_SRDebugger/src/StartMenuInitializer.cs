/*
 * Prepares the start menu on Awake by initializing either the serialized free-version canvas or
 * the one kept from an earlier scene, and hides the store button on WebGL.
 */
using UnityEngine;
using UnityEngine.UI;
using com.torbelio.Traveller;

public class StartMenuInitializer : MonoBehaviour
{
    public FreeVersionCanvasController freeVersionCanvasController;
    public StoreScreen store;
    public Button storeButton;
    public static StartMenuInitializer Instance { get; private set; }

    private void Awake()
    {
        // This must come before Initialize, which starts its wait coroutine on this Instance.
        Instance = this;

        if (FreeVersionCanvasController.Instance == null)
        {
            freeVersionCanvasController.Initialize();
        }
        else
        {
            FreeVersionCanvasController.Instance.Initialize();
        }

        if (Application.platform == RuntimePlatform.WebGLPlayer)
            storeButton.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
