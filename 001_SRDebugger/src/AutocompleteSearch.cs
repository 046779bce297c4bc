/*
 * Searches assets from a DataManager by name, shows the matches on child buttons under the input
 * field, and opens an info panel for the chosen asset. Init must run first: it stores the
 * DataManager, collects the buttons and sets hasBeenInitialized, which lets Update start handling
 * keys. Each text change filters the assets through RemoveBadAssets and GetListOfMatches, then
 * fills the button labels and currentAssets in the same order. ShowInfoOnClick uses that order to
 * fill the panel and hide the buttons. It also sets a flag that LateUpdate uses to scroll both
 * description views to the top. arrowSum holds keyboard focus and is shared by TakeInput,
 * ShowInfoOnClick and the Tab handling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.torbelio.Traveller;
using com.torbelio.Traveller.DataModel;
using com.torbelio.Traveller.DataModel.Equipment;
using Attribute = com.torbelio.Traveller.DataModel.Attribute;
using com.torbelio.Traveller.utility;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AutocompleteSearch : MonoBehaviour
{
//=======Class Variables========================================

    public Canvas encyclo;

    public Canvas hostCanvas;

    private DataManager dataManager;

    /// <summary>
    /// Id of the license asset looked up in Init. Whether it is found decides between showing the
    /// purchase image and showing the encyclopedia canvas.
    /// </summary>
    private static readonly Guid Encyclopedia_ProductLicenseTokenID = new Guid("c3e2e111-1edc-4586-9bed-e4fb7be61872");
    
    public InputField inputField;

    public GameObject buttonHolder;

    public EquipmentImage equipmentImage;

    public RawImage avatarImg;

    public GameObject infoPanel;

    public GameObject descScrollView;
    private ScrollRect descScrollRect;

    public GameObject charDescScrollView;
    private ScrollRect charDescScrollRect;

    private Vector2 DESCRIPTION_POSITION;

    /// <summary>
    /// Set only by Init, so TakeInput never runs before buttons exists.
    /// </summary>
    public bool hasBeenInitialized { get; private set; }
    
    /// <summary>
    /// Assets behind the shown buttons, in button order: entry i belongs to buttons[i].
    /// </summary>
    private List<IAsset> currentAssets;

    private List<Button> buttons;

    /// <summary>
    /// Keyboard focus: 0 means the input field and n means buttons[n - 1].
    /// </summary>
    private int arrowSum;

    private Text assetName;
    private Text stats;
    private Text description;
    private Text charDescription;

    /// <summary>
    /// Set by ShowInfoOnClick and cleared by LateUpdate once it has scrolled both views to the top.
    /// </summary>
    private bool needToResetScrolls;

    void Start()
    {
        // Relies on child order: the first two Text components under infoPanel, inactive ones
        // included, are taken as the name and the stats.
        var texts = infoPanel.GetComponentsInChildren<Text>(true).ToArray();
        assetName = texts[0];
        stats = texts[1];

        // Needs a child Text named exactly "Description", and one named "CharDescription" below;
        // otherwise [0] on the empty array throws.
        description = infoPanel.GetComponentsInChildren<Text>(true).Where( c => c.name == "Description").ToArray()[0];
        charDescription = infoPanel.GetComponentsInChildren<Text>(true).Where(c => c.name == "CharDescription").ToArray()[0];
        DESCRIPTION_POSITION = new Vector2(description.transform.position.x, description.transform.position.y);
            
        
        // The panel stays hidden until ShowInfoOnClick.
        infoPanel.gameObject.SetActive(false);
    }

    void Awake()
    {
        
       // Only in the StartMenu scene is one instance kept. The first AutocompleteSearch found
       // persists across scene loads, and any other copy destroys its GameObject.
       if( SceneManager.GetActiveScene().name.Equals("StartMenu"))
       {
        EnsureInitialization();
        if(instance != this)
              Destroy (gameObject);
       }
    }
    
    private static void EnsureInitialization()
    {
        if (instance == null)
        {
            // FindObjectOfType may return another object than this; that other one is kept.
            instance = FindObjectOfType<AutocompleteSearch>();
            DontDestroyOnLoad(instance.gameObject);
        }
    }
    
    private static AutocompleteSearch instance;
    
   /// <summary>
   /// Takes no input until Init has been called, as the buttons list is null until then.
   /// </summary>
   void Update(){
       if (hasBeenInitialized)
           TakeInput();
   }

    /// <summary>
    /// Returns a list of Assets that contain the supplied letters
    /// </summary>
    /// <param name="letters"></param>
    /// <returns></returns>
    private List<IAsset> GetListOfMatches(string letters)
    {
         Debug.Log("IN GETLISTOFMATCHES(" + letters + ")"); 
         var matches = new List<IAsset>();
         // Every call fetches all assets again. Matching is a case-insensitive substring test,
         // e.g. "las" matches "Laser Rifle".
         var myDatabase = dataManager.GetAsset<IAsset>();
         // RemoveBadAssets calls GetDescription on each asset, so every Character's full text is
         // built here on each keystroke.
         var cleanDatabase = RemoveBadAssets(myDatabase.ToList());
         foreach (var myAsset in cleanDatabase)
             {
                 if(!string.IsNullOrEmpty(myAsset.Name))
                 if (myAsset.Name.ToLowerInvariant().Contains(letters.ToLowerInvariant()))
                     {
                         matches.Add(myAsset);
                     }
             }
         return matches;
    }

    public void ShowInfoOnClick(int buttonNumber)
    {
        arrowSum = 0;
        // buttonNumber indexes currentAssets, which OnValueChangedInputField fills in the same
        // order as the button labels.
        var myAsset = currentAssets[buttonNumber];
        infoPanel.SetActive(false);

        // Everything is hidden first, so parts that do not apply to this asset type stay off.
        assetName.gameObject.SetActive(false);
        equipmentImage.gameObject.SetActive(false);
        avatarImg.gameObject.SetActive(false);
        stats.gameObject.SetActive(false);
        descScrollView.gameObject.SetActive(false);
        charDescScrollView.gameObject.SetActive(false);
        
        
        assetName.text = myAsset.Name;
        assetName.gameObject.SetActive(true);
        
        stats.text = GetStats(myAsset);
        stats.gameObject.SetActive(true); 

        // Equipment uses the EquipmentImage component. Other assets use avatarImg, which is shown
        // only when PrepImage found a texture.
        if(myAsset is Equipment)
        {
            equipmentImage.gameObject.SetActive(true);
            equipmentImage.ShowEquipment((IEquipment)myAsset);
        }
        else
        {
            avatarImg.gameObject.SetActive(PrepImage(myAsset, avatarImg));
        }

        // Characters use the separate CharDescription view with right-aligned name and stats; all
        // other assets use the Description view with left alignment.
        if(myAsset is Character)
        {
            charDescription.text = GetDescription(myAsset);
            charDescScrollView.gameObject.SetActive(true);
            assetName.alignment = TextAnchor.MiddleRight;
            stats.alignment = TextAnchor.MiddleRight;
        }
        else
        {
            description.text = GetDescription(myAsset);
            descScrollView.gameObject.SetActive(true);
            assetName.alignment = TextAnchor.MiddleLeft;
            stats.alignment = TextAnchor.MiddleLeft;
        }

        // The scroll reset waits until LateUpdate, after this frame's text changes.
        needToResetScrolls = true;

        DeactivateButtons();
        infoPanel.SetActive(true);

    }

    private string GetStats(IAsset myAsset)
    {
        if(myAsset is Equipment)
        {
            return Utility.GetStatistics((IEquipment)myAsset);
        }
        else if (myAsset is Character)
        {
            Debug.Log("THIS IS A CHARACTER");
            return getCharAttributeString((Character)myAsset);
        }
        // Assets that are neither Equipment nor Character get empty stats.
        return "";
    }
    private string getCharAttributeString(Character character)
    {
        string result = "";

        foreach (Attribute attribute in character.getAttributes())
        {
            // For example, attributes Str 7 and Dex 9 give "Str:7  Dex:9  ", with two trailing
            // spaces.
            result = result + attribute.Name + ":" + attribute.Value.ToString() + "  ";
        }

        return result;
    }

    private string GetDescription(IAsset myAsset)
    {
        if(myAsset is Character)
        {
            CharacterStringWriter csw = new CharacterStringWriter();
            csw.ColumnWidth = 40;
            return csw.write((Character)myAsset);
        }
        else if(string.IsNullOrEmpty(myAsset.Description))
        {
            // RemoveBadAssets checks for this exact string to drop assets.
            return "Description not available";
        }

        return myAsset.Description;
    }

    private bool PrepImage(IAsset myAsset, RawImage myImage)
    {
        myImage.texture = EquipmentImage.GetImage(myAsset);
        // Returns whether a texture was found, so the caller can hide an empty image.
        return myImage.texture != null;
    }

    private void DeactivateButtons()
    {
        foreach (var button in buttons)
        {
            button.gameObject.SetActive(false);
        }
    }

    private void TakeInput()
    {
        // Arrow keys only move focus while results are shown: 0 is the input field and 1 up to the
        // number of shown buttons are buttons.
        if (GetNumButtonsActive() != 0) {
            if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                arrowSum++;
                // Capped at the shown buttons, which are the first ones; arrowSum - 1 indexes the
                // buttons list.
                if (arrowSum > GetNumButtonsActive())
                {
                    arrowSum = GetNumButtonsActive();
                }
            }

            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                arrowSum--;
                if (arrowSum < 0)
                {
                    arrowSum = 0;
                }
            }
            // Selection is reapplied on every frame while results are shown, so focus always
            // follows arrowSum.
            if (arrowSum == 0)
            {
                inputField.Select();
            }
            else
            {
                buttons[arrowSum - 1].Select();
            }
        }

        // Tab returns focus to the field and reruns the search on its current text. This shows the
        // buttons again after the info panel hid them.
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            inputField.Select();
            arrowSum = 0;
            OnValueChangedInputField(inputField.text);
        }
    }

    private int GetNumButtonsActive()
    {
        int sum = 0;
        foreach (var button in buttons)
        {
            if (button.IsActive())
            {
                sum++;
            }
        }
        return sum;
    }

    //removes bad assets from the search function, from the name test override
    private List<IAsset> RemoveBadAssets(List<IAsset> cleanseMe)
    {
        // Assets are collected first and removed after the loop, because removing while indexing
        // would skip the next entry.
        var badAssets = new List<IAsset>();

        for(int i = 0; i < cleanseMe.Count; i++)
        {
            if(string.IsNullOrEmpty(cleanseMe[i].Name))
            {
                badAssets.Add(cleanseMe[i]);
            }
            else if(cleanseMe[i].Name.Contains(".png"))
            {
                badAssets.Add(cleanseMe[i]);
            }
            else if(cleanseMe[i].Name.Contains("_"))
            {
                badAssets.Add(cleanseMe[i]);
            }
            else if(GetDescription(cleanseMe[i]).Equals("Description not available") || GetDescription(cleanseMe[i]).Equals(""))
            {
                badAssets.Add(cleanseMe[i]);
            }
            else if(cleanseMe[i].Name.Contains("Custom Skill"))
            {
                badAssets.Add(cleanseMe[i]);
            }
        } //end for i

        // List.Remove deletes the first equal element, and each collected entry removes one, so
        // duplicates are all removed.
        foreach(IAsset badAsset in badAssets)
        {
            cleanseMe.Remove(badAsset);
        }

        return cleanseMe;
    }

    public void OnValueChangedInputField(string input)
    {
        // Empty input leaves the buttons and currentAssets as they were.
        if (!string.IsNullOrEmpty(input))
        {
            var matches = GetListOfMatches(input);
            if (matches.Count > 0)
            {
                if (currentAssets == null)
                {
                    currentAssets = new List<IAsset>();
                }
                else
                {
                    currentAssets.Clear();
                }

                int buttonNumber = 0;

                foreach (var myAsset in matches)
                {
                    // Matches beyond the number of buttons are dropped, so currentAssets never
                    // grows past buttons.Count.
                    if (buttonNumber >= buttons.Count)
                        break;
                    
                    buttons[buttonNumber].GetComponentsInChildren<Text>(true)[0].text = myAsset.Name;
                    buttonNumber++;
                    currentAssets.Add(myAsset);
                } //end foreach

                // With 3 matches and 5 buttons, buttons 0 to 2 are shown and 3 to 4 are hidden.
                for (int i = 0; i < buttons.Count; i++)
                {
                    if (i < matches.Count)
                    {
                        buttons[i].gameObject.SetActive(true);
                    }
                    else
                    {
                        buttons[i].gameObject.SetActive(false);
                    }
                } //end for
            }
            else
            {
                foreach (var button in buttons)
                {
                    button.gameObject.SetActive(false);
                }
            } //end if(matches.Count > 0)

        } //end if(!string.IsNullOrEmpty(input))

    } //end OnValueChangedInputField(string input)

    public void OnClickExitButton()
    {
        // Closes the encyclopedia and makes the host canvas interactable again, undoing what Init
        // did.
        encyclo.gameObject.SetActive(false);
        if (hostCanvas != null)
            hostCanvas.GetComponent<CanvasGroup>().interactable = true;
    }

    public void PurchaseEncyclopediaOnClick()
    {
        OnClickExitButton();
        // Closes the encyclopedia first, then opens the store page.
        Application.OpenURL("http://shop.example/shop/traveller-encyclopedia-add-on/");
    }

    public void Init(DataManager dm)
    {
        dataManager = dm;
        // The buttons are the Button components under inputField, inactive ones included. Their
        // order sets both the list order and the arrow navigation order. The log line needs at
        // least one button.
        buttons = inputField.GetComponentsInChildren<Button>(true).ToList();
        Debug.Log("buttons[0].name: " + buttons[0].name);
        DeactivateButtons();
        descScrollRect = descScrollView.GetComponent<ScrollRect>();
        charDescScrollRect = charDescScrollView.GetComponent<ScrollRect>();
        // The host canvas is blocked while the encyclopedia is in use.
        if (hostCanvas != null)
            hostCanvas.GetComponent<CanvasGroup>().interactable = false;
        hasBeenInitialized = true;
        
        Debug.Log("About to check for Encyclopedia token");

        // Without the token, the first Image whose name contains "purchase" is shown and the
        // canvas is not activated. With the token, that image is hidden and the canvas is shown.
        if (dm.GetAsset<ProductLicenseToken>(Encyclopedia_ProductLicenseTokenID) == null)
        {
            Debug.Log("Did not find encyclopedia token");
            encyclo.GetComponentsInChildren<Image>(true).Where(c => c.name.ToLower().Contains("purchase")).ToArray()[0].gameObject.SetActive(true);
            return;
        }
        else
        {
            encyclo.GetComponentsInChildren<Image>(true).Where(c => c.name.ToLower().Contains("purchase")).ToArray()[0].gameObject.SetActive(false);
            encyclo.gameObject.SetActive(true);
        }
        
        Debug.Log("After Encyclopedia token check");
    }

    public void LateUpdate()
    {
        if(needToResetScrolls)
        {
            // A verticalNormalizedPosition of 1 is the top of a ScrollRect.
            descScrollRect.verticalNormalizedPosition = 1;
            charDescScrollRect.verticalNormalizedPosition = 1;
            needToResetScrolls = false;
        }
    }
}
