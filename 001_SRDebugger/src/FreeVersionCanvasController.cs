/*
 * Shows a free-version popup canvas to users who lack a license token, and keeps that canvas
 * across scene loads. The first Initialize call marks the object as not destroyed on load, stores
 * it as the single instance and hides it. It then uses a coroutine on StartMenuInitializer to wait
 * until Show sets the ready flag, and then calls Activate(true). Later Initialize calls destroy
 * any duplicate and activate the kept instance at once. Activate shows the canvas only off WebGL,
 * and only when the static data manager returns no token for the stored ID.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using com.torbelio.Traveller;

[RequireComponent(typeof(Canvas))]
public class FreeVersionCanvasController : MonoBehaviour
{
    /// <summary>
    /// Set only by Show; the coroutine started in the first Initialize polls it and shows the panel
    /// once it turns true.
    /// </summary>
    private bool readyToShow = false;
    private static readonly Guid CompleteCorePackage_ProductLicenseTokenID = new Guid("ea71483f-5a91-4a4f-b5c2-51922a9d10cc");

    private static FreeVersionCanvasController _instance;
    public static FreeVersionCanvasController Instance { get { if (_instance == null) return null; return _instance; } }
    public static com.torbelio.Traveller.DataManager dm;

    public Transform introPanel;

    public void Start()
    {

    }

    public void Initialize()
    {
        if(_instance == null)
        {
            DontDestroyOnLoad(gameObject);
            _instance = this;

            //hide until needed
            gameObject.SetActive(false);

            //show the free version panel if it's needed
            StartMenuInitializer.Instance.StartCoroutine(GenericCoroutines.DoAfterCondition(() => Activate(true), () => readyToShow));                     
        }
        else
        {
            if (_instance != this)
                Destroy(gameObject);

            //show free version panel if used activates
            _instance.Activate(true);     
        }
    }

    public void Activate(bool value)
    {
        // Passing false, or running on WebGL, always hides the canvas; dm must be assigned before
        // any true call reaches the lookup.
        if (Application.platform != RuntimePlatform.WebGLPlayer && value == true)
        {
            //if they don't own the complete package, show the panel
            if(dm.GetAsset<com.torbelio.Traveller.DataModel.ProductLicenseToken>(CompleteCorePackage_ProductLicenseTokenID, false) == null)
            {
                Debug.Log("You don't have the Core, so showing free version popup");
                gameObject.SetActive(true);
            }
            else
            {
                Debug.Log("You own the core so we're not showing the free version popup'");
            }

        }
        else
        {
            //otherwise hide the panel
            gameObject.SetActive(false);
        }
    }

    public void Show()
    {
        readyToShow = true;
    }


    public void HideIntroPanel()
    {
        introPanel.gameObject.SetActive(false);
    }

    public void OpenCompleteCoreMaterialsStorePage()
    {
        Application.OpenURL("http://shop.example/shop/complete-core-package/");
    }

}
